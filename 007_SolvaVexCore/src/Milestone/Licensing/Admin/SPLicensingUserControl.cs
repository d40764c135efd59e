/*
 * Shows a licensing item's name in an editable text box, with the site licence text as a read-only
 * label below it. The host loads an item with FillContent, writes the edited name back with
 * UpdateItem, and empties the panel with ClearContent. Name edits raise
 * ConfigurationChangedByUser. WinForms also raises TextChanged when Text is set from code and
 * differs, so FillContent and ClearContent can raise it too.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform;

namespace SolvaVex.Core.Milestone.Licensing.Admin
{
    /// <summary>
    /// Detail panel for a licensing item: the item name and the site licence information.
    /// </summary>
    public class SPLicensingUserControl : UserControl
    {
        private TextBox _textBoxName;
        private Label _labelLicense;

        /// <summary>
        /// Raised when the user edits the panel, so the host can offer to save.
        /// </summary>
        public event EventHandler ConfigurationChangedByUser;

        public SPLicensingUserControl()
        {
            Label labelName = new Label() { Text = "Name:", Left = 8, Top = 11, Width = 60 };
            _textBoxName = new TextBox() { Left = 72, Top = 8, Width = 300 };
            _textBoxName.TextChanged += OnUserChange;
            _labelLicense = new Label() { Left = 8, Top = 40, Width = 400, Height = 40 };
            Controls.Add(labelName);
            Controls.Add(_textBoxName);
            Controls.Add(_labelLicense);
        }

        public string DisplayName
        {
            get { return _textBoxName.Text; }
            set { _textBoxName.Text = value; }
        }

        public void FillContent(Item item)
        {
            _textBoxName.Text = item.Name;
            // The licence text comes from LicenseManager, not from the item, so every item shows
            // the same information.
            _labelLicense.Text = LicenseManager.LicenseInfo();
        }

        public void UpdateItem(Item item)
        {
            // Only the name is written back; the licence label is display only.
            item.Name = DisplayName;
        }

        public void ClearContent()
        {
            _textBoxName.Text = "";
            _labelLicense.Text = "";
        }

        private void OnUserChange(object sender, EventArgs e)
        {
            // With no subscriber, an edit raises nothing.
            if (ConfigurationChangedByUser != null)
            {
                ConfigurationChangedByUser(this, e);
            }
        }
    }
}
