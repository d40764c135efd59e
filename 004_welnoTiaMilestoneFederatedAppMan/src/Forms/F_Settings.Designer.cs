namespace welnoTia.Milestone.Federated.App.Forms
{
    partial class F_Settings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpMilestone = new System.Windows.Forms.GroupBox();
            this.lblServerAddress = new System.Windows.Forms.Label();
            this.txtServerAddress = new System.Windows.Forms.TextBox();
            this.lblAuth = new System.Windows.Forms.Label();
            this.rbBasicAuth = new System.Windows.Forms.RadioButton();
            this.rbADAuth = new System.Windows.Forms.RadioButton();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnTestMilestone = new System.Windows.Forms.Button();
            this.lblMilestoneResult = new System.Windows.Forms.Label();
            this.grpHub = new System.Windows.Forms.GroupBox();
            this.lblHubAddress = new System.Windows.Forms.Label();
            this.txtHubAddress = new System.Windows.Forms.TextBox();
            this.btnTestHub = new System.Windows.Forms.Button();
            this.lblHubResult = new System.Windows.Forms.Label();
            this.lblSaveResult = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.grpMilestone.SuspendLayout();
            this.grpHub.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpMilestone
            // 
            this.grpMilestone.Controls.Add(this.lblServerAddress);
            this.grpMilestone.Controls.Add(this.txtServerAddress);
            this.grpMilestone.Controls.Add(this.lblAuth);
            this.grpMilestone.Controls.Add(this.rbBasicAuth);
            this.grpMilestone.Controls.Add(this.rbADAuth);
            this.grpMilestone.Controls.Add(this.lblUserName);
            this.grpMilestone.Controls.Add(this.txtUserName);
            this.grpMilestone.Controls.Add(this.lblPassword);
            this.grpMilestone.Controls.Add(this.txtPassword);
            this.grpMilestone.Controls.Add(this.btnTestMilestone);
            this.grpMilestone.Controls.Add(this.lblMilestoneResult);
            this.grpMilestone.Location = new System.Drawing.Point(12, 12);
            this.grpMilestone.Name = "grpMilestone";
            this.grpMilestone.Size = new System.Drawing.Size(436, 182);
            this.grpMilestone.TabIndex = 0;
            this.grpMilestone.Text = "Video host";
            // 
            // lblServerAddress
            // 
            this.lblServerAddress.Location = new System.Drawing.Point(12, 25);
            this.lblServerAddress.Name = "lblServerAddress";
            this.lblServerAddress.Size = new System.Drawing.Size(92, 15);
            this.lblServerAddress.TabIndex = 1;
            this.lblServerAddress.Text = "Server address";
            // 
            // txtServerAddress
            // 
            this.txtServerAddress.Location = new System.Drawing.Point(110, 22);
            this.txtServerAddress.Name = "txtServerAddress";
            this.txtServerAddress.Size = new System.Drawing.Size(310, 20);
            this.txtServerAddress.TabIndex = 2;
            // 
            // lblAuth
            // 
            this.lblAuth.Location = new System.Drawing.Point(12, 53);
            this.lblAuth.Name = "lblAuth";
            this.lblAuth.Size = new System.Drawing.Size(92, 15);
            this.lblAuth.TabIndex = 3;
            this.lblAuth.Text = "Authentication";
            // 
            // rbBasicAuth
            // 
            this.rbBasicAuth.Location = new System.Drawing.Point(110, 50);
            this.rbBasicAuth.Name = "rbBasicAuth";
            this.rbBasicAuth.Size = new System.Drawing.Size(70, 20);
            this.rbBasicAuth.TabIndex = 4;
            this.rbBasicAuth.Text = "Basic";
            this.rbBasicAuth.Checked = true;
            // 
            // rbADAuth
            // 
            this.rbADAuth.Location = new System.Drawing.Point(190, 50);
            this.rbADAuth.Name = "rbADAuth";
            this.rbADAuth.Size = new System.Drawing.Size(110, 20);
            this.rbADAuth.TabIndex = 5;
            this.rbADAuth.Text = "AD (Windows)";
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 80);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(92, 15);
            this.lblUserName.TabIndex = 6;
            this.lblUserName.Text = "User";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(110, 77);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(310, 20);
            this.txtUserName.TabIndex = 7;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 107);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(92, 15);
            this.lblPassword.TabIndex = 8;
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(110, 104);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(310, 20);
            this.txtPassword.TabIndex = 9;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // btnTestMilestone
            // 
            this.btnTestMilestone.Location = new System.Drawing.Point(12, 135);
            this.btnTestMilestone.Name = "btnTestMilestone";
            this.btnTestMilestone.Size = new System.Drawing.Size(90, 25);
            this.btnTestMilestone.TabIndex = 10;
            this.btnTestMilestone.Text = "Test login";
            this.btnTestMilestone.UseVisualStyleBackColor = true;
            this.btnTestMilestone.Click += new System.EventHandler(this.btnTestMilestone_Click);
            // 
            // lblMilestoneResult
            // 
            this.lblMilestoneResult.Location = new System.Drawing.Point(110, 132);
            this.lblMilestoneResult.Name = "lblMilestoneResult";
            this.lblMilestoneResult.Size = new System.Drawing.Size(316, 42);
            this.lblMilestoneResult.TabIndex = 11;
            this.lblMilestoneResult.Text = "";
            // 
            // grpHub
            // 
            this.grpHub.Controls.Add(this.lblHubAddress);
            this.grpHub.Controls.Add(this.txtHubAddress);
            this.grpHub.Controls.Add(this.btnTestHub);
            this.grpHub.Controls.Add(this.lblHubResult);
            this.grpHub.Location = new System.Drawing.Point(12, 202);
            this.grpHub.Name = "grpHub";
            this.grpHub.Size = new System.Drawing.Size(436, 82);
            this.grpHub.TabIndex = 12;
            this.grpHub.Text = "Alerts hub";
            // 
            // lblHubAddress
            // 
            this.lblHubAddress.Location = new System.Drawing.Point(12, 25);
            this.lblHubAddress.Name = "lblHubAddress";
            this.lblHubAddress.Size = new System.Drawing.Size(92, 15);
            this.lblHubAddress.TabIndex = 13;
            this.lblHubAddress.Text = "Hub address";
            // 
            // txtHubAddress
            // 
            this.txtHubAddress.Location = new System.Drawing.Point(110, 22);
            this.txtHubAddress.Name = "txtHubAddress";
            this.txtHubAddress.Size = new System.Drawing.Size(310, 20);
            this.txtHubAddress.TabIndex = 14;
            // 
            // btnTestHub
            // 
            this.btnTestHub.Location = new System.Drawing.Point(12, 49);
            this.btnTestHub.Name = "btnTestHub";
            this.btnTestHub.Size = new System.Drawing.Size(90, 25);
            this.btnTestHub.TabIndex = 15;
            this.btnTestHub.Text = "Test hub";
            this.btnTestHub.UseVisualStyleBackColor = true;
            this.btnTestHub.Click += new System.EventHandler(this.btnTestHub_Click);
            // 
            // lblHubResult
            // 
            this.lblHubResult.Location = new System.Drawing.Point(110, 54);
            this.lblHubResult.Name = "lblHubResult";
            this.lblHubResult.Size = new System.Drawing.Size(316, 20);
            this.lblHubResult.TabIndex = 16;
            this.lblHubResult.Text = "";
            // 
            // lblSaveResult
            // 
            this.lblSaveResult.Location = new System.Drawing.Point(12, 294);
            this.lblSaveResult.Name = "lblSaveResult";
            this.lblSaveResult.Size = new System.Drawing.Size(274, 30);
            this.lblSaveResult.TabIndex = 17;
            this.lblSaveResult.Text = "";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(292, 292);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 25);
            this.btnSave.TabIndex = 18;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(373, 292);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 25);
            this.btnClose.TabIndex = 19;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // F_Settings
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(460, 330);
            this.Controls.Add(this.grpMilestone);
            this.Controls.Add(this.grpHub);
            this.Controls.Add(this.lblSaveResult);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "F_Settings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "welnoTia Federation Settings";
            this.Load += new System.EventHandler(this.F_Settings_Load);
            this.grpMilestone.ResumeLayout(false);
            this.grpMilestone.PerformLayout();
            this.grpHub.ResumeLayout(false);
            this.grpHub.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpMilestone;
        private System.Windows.Forms.Label lblServerAddress;
        private System.Windows.Forms.TextBox txtServerAddress;
        private System.Windows.Forms.Label lblAuth;
        private System.Windows.Forms.RadioButton rbBasicAuth;
        private System.Windows.Forms.RadioButton rbADAuth;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnTestMilestone;
        private System.Windows.Forms.Label lblMilestoneResult;
        private System.Windows.Forms.GroupBox grpHub;
        private System.Windows.Forms.Label lblHubAddress;
        private System.Windows.Forms.TextBox txtHubAddress;
        private System.Windows.Forms.Button btnTestHub;
        private System.Windows.Forms.Label lblHubResult;
        private System.Windows.Forms.Label lblSaveResult;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
    }
}
