using System.Windows.Forms;

namespace SolvaVex.Core.Milestone.Licensing.Admin
{
    /// <summary>
    /// Panel the host shows when a new licensing item is added: asks for the item name.
    /// </summary>
    public class SPLicensingAddUserControl : UserControl
    {
        private TextBox _textBoxName;

        public SPLicensingAddUserControl()
        {
            Label labelName = new Label() { Text = "Name:", Left = 8, Top = 11, Width = 60 };
            _textBoxName = new TextBox() { Left = 72, Top = 8, Width = 300 };
            Controls.Add(labelName);
            Controls.Add(_textBoxName);
        }

        public string ItemName
        {
            get { return _textBoxName.Text; }
            set { _textBoxName.Text = value; }
        }
    }
}
