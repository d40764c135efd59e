/*
 * Loads the licence text from the assembly's embedded resource into a read-only box that fills the
 * control; if loading fails, the box shows an error message instead and no exception leaves the
 * constructor.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Shared
{
    /// <summary>
    /// The licence agreement shown on the first page of the launcher.
    /// </summary>
    public class UC_Eula : UserControl
    {
        readonly RichTextBox txtEula = new RichTextBox();

        public UC_Eula()
        {
            txtEula.Dock = DockStyle.Fill;
            txtEula.ReadOnly = true;
            txtEula.BackColor = System.Drawing.SystemColors.Window;
            txtEula.Text = LoadEula();
            Controls.Add(txtEula);
        }

        static string LoadEula()
        {
            try
            {
                // A missing resource gives a null stream, so the StreamReader constructor throws
                // and the catch below supplies the message text.
                using (var stream = typeof(UC_Eula).Assembly.GetManifestResourceStream("Shared.EULA.txt"))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                return "The licence agreement could not be loaded: " + ex.Message;
            }
        }
    }
}
