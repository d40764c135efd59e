// Stand-in for the SQL Server connection dialog library: a small WinForms dialog that builds a SqlClient connection string.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    public class DataProvider
    {
        public static readonly DataProvider SqlDataProvider = new DataProvider();
    }

    public class DataSource
    {
        public static readonly DataSource SqlDataSource = new DataSource("Microsoft SQL Server");

        public DataSource(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        public static void AddStandardDataSources(DataConnectionDialog dialog)
        {
            dialog.DataSources.Add(SqlDataSource);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class DataConnectionDialog : Form
    {
        private readonly TextBox ServerBox = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox DatabaseBox = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox IntegratedBox = new CheckBox { Dock = DockStyle.Top, Text = "Windows authentication" };
        private readonly TextBox UserBox = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox PasswordBox = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true };

        public DataConnectionDialog()
        {
            Text = "Connection Properties";
            Width = 360;
            Height = 300;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(buttons);
            foreach (Control control in new Control[] { PasswordBox, Label("Password"), UserBox, Label("User name"), IntegratedBox, DatabaseBox, Label("Database"), ServerBox, Label("Server name") })
            {
                Controls.Add(control);
            }
        }

        /// <summary>
        /// These three are stored but never read, so the dialog always builds a SqlClient string;
        /// the library's dialog uses the chosen source and provider to pick its connection UI.
        /// </summary>
        public List<DataSource> DataSources { get; } = new List<DataSource>();
        public DataSource SelectedDataSource { get; set; }
        public DataProvider SelectedDataProvider { get; set; }

        public string ConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = ServerBox.Text;
                if (DatabaseBox.Text.Length > 0)
                {
                    builder.InitialCatalog = DatabaseBox.Text;
                }
                builder.IntegratedSecurity = IntegratedBox.Checked;
                if (!IntegratedBox.Checked)
                {
                    builder.UserID = UserBox.Text;
                    builder.Password = PasswordBox.Text;
                }
                return builder.ConnectionString;
            }
            set
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(value);
                ServerBox.Text = builder.DataSource;
                DatabaseBox.Text = builder.InitialCatalog;
                IntegratedBox.Checked = builder.IntegratedSecurity;
                UserBox.Text = builder.UserID;
                PasswordBox.Text = builder.Password;
            }
        }

        public static DialogResult Show(DataConnectionDialog dialog)
        {
            return dialog.ShowDialog();
        }

        private static Label Label(string text)
        {
            return new Label { Dock = DockStyle.Top, Text = text };
        }
    }
}
