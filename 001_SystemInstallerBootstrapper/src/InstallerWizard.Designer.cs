namespace System_Installer_Bootstrapper
{
    partial class InstallerWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraWizard.WizardControl wizardControl1;
        private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage1;
        private DevExpress.XtraWizard.CompletionWizardPage completionWizardPage1;
        private DevExpress.XtraWizard.WizardPage pageComponents;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.CheckedListBoxControl chkitms;
        private System.Windows.Forms.TextBox lblItmDesc;
        private System.Windows.Forms.CheckBox chlLic;
        private Shared.UC_Eula uC_Eula1;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private System.Windows.Forms.CheckBox chkOpenApp;
        private DevExpress.XtraWizard.WizardPage wizPageInstall;
        private DevExpress.XtraGrid.GridControl dgInstall;
        private DevExpress.XtraGrid.Views.Grid.GridView gvInstall;
        private DevExpress.XtraGrid.Columns.GridColumn colInstallerName;
        private DevExpress.XtraGrid.Columns.GridColumn colStatus;
        private DevExpress.XtraGrid.Columns.GridColumn colProgress;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar prgProgress;
        private DevExpress.XtraGrid.Columns.GridColumn colResult;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit picResult;
        private DevExpress.XtraGrid.Columns.GridColumn colLog;
        private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit lnkLog;
        private DevExpress.XtraGrid.Columns.GridColumn colprogressbar;
        private DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar repositoryItemMarqueeProgressBar1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerWizard));
            this.wizardControl1 = new DevExpress.XtraWizard.WizardControl();
            this.welcomeWizardPage1 = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.chlLic = new System.Windows.Forms.CheckBox();
            this.uC_Eula1 = new Shared.UC_Eula();
            this.completionWizardPage1 = new DevExpress.XtraWizard.CompletionWizardPage();
            this.chkOpenApp = new System.Windows.Forms.CheckBox();
            this.pageComponents = new DevExpress.XtraWizard.WizardPage();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.chkitms = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.lblItmDesc = new System.Windows.Forms.TextBox();
            this.wizPageInstall = new DevExpress.XtraWizard.WizardPage();
            this.dgInstall = new DevExpress.XtraGrid.GridControl();
            this.gvInstall = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colInstallerName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProgress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.prgProgress = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.colResult = new DevExpress.XtraGrid.Columns.GridColumn();
            this.picResult = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.colLog = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lnkLog = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.colprogressbar = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMarqueeProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).BeginInit();
            this.wizardControl1.SuspendLayout();
            this.welcomeWizardPage1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.completionWizardPage1.SuspendLayout();
            this.pageComponents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkitms)).BeginInit();
            this.wizPageInstall.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgInstall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvInstall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResult)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lnkLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMarqueeProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.Controls.Add(this.welcomeWizardPage1);
            this.wizardControl1.Controls.Add(this.completionWizardPage1);
            this.wizardControl1.Controls.Add(this.pageComponents);
            this.wizardControl1.Controls.Add(this.wizPageInstall);
            this.wizardControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl1.Location = new System.Drawing.Point(0, 0);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.welcomeWizardPage1,
            this.pageComponents,
            this.wizPageInstall,
            this.completionWizardPage1});

            this.wizardControl1.Size = new System.Drawing.Size(869, 579);
            this.wizardControl1.Text = "welnoTia System Installer 2023 R1";
            this.wizardControl1.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl1.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl1_SelectedPageChanged);
            this.wizardControl1.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_FinishClick);
            this.wizardControl1.NextClick += new DevExpress.XtraWizard.WizardCommandButtonClickEventHandler(this.wizardControl1_NextClick);
            // 
            // welcomeWizardPage1
            // 
            this.welcomeWizardPage1.Controls.Add(this.tableLayoutPanel1);
            this.welcomeWizardPage1.IntroductionText = "";
            this.welcomeWizardPage1.Name = "welcomeWizardPage1";
            this.welcomeWizardPage1.ProceedText = "";
            this.welcomeWizardPage1.Size = new System.Drawing.Size(809, 411);
            this.welcomeWizardPage1.Text = "EULA";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.chlLic, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.uC_Eula1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 93.43066F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.569343F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(809, 411);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // chlLic
            // 
            this.chlLic.Anchor = System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Right;
            this.chlLic.AutoSize = true;
            this.chlLic.Location = new System.Drawing.Point(634, 391);
            this.chlLic.Name = "chlLic";
            this.chlLic.Size = new System.Drawing.Size(172, 17);
            this.chlLic.TabIndex = 2;
            this.chlLic.Text = "I accept the license agreement";
            this.chlLic.UseVisualStyleBackColor = true;
            this.chlLic.CheckedChanged += new System.EventHandler(this.chlLic_CheckedChanged);
            // 
            // uC_Eula1
            // 
            this.uC_Eula1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uC_Eula1.Location = new System.Drawing.Point(3, 3);
            this.uC_Eula1.Name = "uC_Eula1";
            this.uC_Eula1.Size = new System.Drawing.Size(803, 377);
            this.uC_Eula1.TabIndex = 3;
            // 
            // completionWizardPage1
            // 
            this.completionWizardPage1.Controls.Add(this.chkOpenApp);
            this.completionWizardPage1.FinishText = "You have successfully installed the MIP patch";
            this.completionWizardPage1.Name = "completionWizardPage1";
            this.completionWizardPage1.Size = new System.Drawing.Size(809, 411);
            this.completionWizardPage1.Text = "Complete";
            // 
            // chkOpenApp
            // 
            this.chkOpenApp.AutoSize = true;
            this.chkOpenApp.Checked = true;
            this.chkOpenApp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkOpenApp.Location = new System.Drawing.Point(25, 67);
            this.chkOpenApp.Name = "chkOpenApp";
            this.chkOpenApp.Size = new System.Drawing.Size(107, 17);
            this.chkOpenApp.TabIndex = 1;
            this.chkOpenApp.Text = "Open Application";
            this.chkOpenApp.UseVisualStyleBackColor = true;
            // 
            // pageComponents
            // 
            this.pageComponents.Controls.Add(this.splitContainerControl1);
            this.pageComponents.DescriptionText = "Choose the component that you wish to install on this PC";
            this.pageComponents.Name = "pageComponents";
            this.pageComponents.Size = new System.Drawing.Size(809, 411);
            this.pageComponents.Text = "System components to install on this PC";
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.chkitms);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.lblItmDesc);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(809, 411);
            this.splitContainerControl1.SplitterPosition = 369;
            this.splitContainerControl1.TabIndex = 1;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // chkitms
            // 
            this.chkitms.CheckOnClick = true;
            this.chkitms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkitms.Location = new System.Drawing.Point(0, 0);
            this.chkitms.Name = "chkitms";
            this.chkitms.Size = new System.Drawing.Size(369, 411);
            this.chkitms.TabIndex = 0;
            this.chkitms.ItemChecking += new DevExpress.XtraEditors.Controls.ItemCheckingEventHandler(this.chkitms_ItemChecking);
            this.chkitms.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.chkitms_ItemCheck);
            this.chkitms.SelectedIndexChanged += new System.EventHandler(this.chkitms_SelectedIndexChanged);
            // 
            // lblItmDesc
            // 
            this.lblItmDesc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblItmDesc.Location = new System.Drawing.Point(0, 0);
            this.lblItmDesc.Multiline = true;
            this.lblItmDesc.Name = "lblItmDesc";
            this.lblItmDesc.ReadOnly = true;
            this.lblItmDesc.Size = new System.Drawing.Size(435, 411);
            this.lblItmDesc.TabIndex = 0;
            // 
            // wizPageInstall
            // 
            this.wizPageInstall.Controls.Add(this.dgInstall);
            this.wizPageInstall.Name = "wizPageInstall";
            this.wizPageInstall.Size = new System.Drawing.Size(809, 411);
            this.wizPageInstall.Text = "Install";
            // 
            // dgInstall
            // 
            this.dgInstall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgInstall.Location = new System.Drawing.Point(0, 0);
            this.dgInstall.MainView = this.gvInstall;
            this.dgInstall.Name = "dgInstall";
            this.dgInstall.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.prgProgress,
            this.picResult,
            this.lnkLog,
            this.repositoryItemMarqueeProgressBar1});
            this.dgInstall.Size = new System.Drawing.Size(809, 411);
            this.dgInstall.TabIndex = 10;
            this.dgInstall.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvInstall});
            // 
            // gvInstall
            // 
            this.gvInstall.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colInstallerName,
            this.colStatus,
            this.colProgress,
            this.colResult,
            this.colLog,
            this.colprogressbar});
            this.gvInstall.GridControl = this.dgInstall;
            this.gvInstall.Name = "gvInstall";
            this.gvInstall.OptionsView.ShowDetailButtons = false;
            this.gvInstall.OptionsView.ShowGroupPanel = false;
            this.gvInstall.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gvInstall_MouseDown);
            // 
            // colInstallerName
            // 
            this.colInstallerName.Caption = "Name";
            this.colInstallerName.FieldName = "Name";
            this.colInstallerName.Name = "colInstallerName";
            this.colInstallerName.Visible = true;
            this.colInstallerName.VisibleIndex = 0;
            this.colInstallerName.Width = 259;
            // 
            // colStatus
            // 
            this.colStatus.Caption = "Status";
            this.colStatus.FieldName = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.Visible = true;
            this.colStatus.VisibleIndex = 1;
            this.colStatus.Width = 263;
            // 
            // colProgress
            // 
            this.colProgress.Caption = "Progress";
            this.colProgress.ColumnEdit = this.prgProgress;
            this.colProgress.FieldName = "Progress";
            this.colProgress.Name = "colProgress";
            this.colProgress.Visible = true;
            this.colProgress.VisibleIndex = 2;
            this.colProgress.Width = 126;
            // 
            // prgProgress
            // 
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.ReadOnly = true;
            // 
            // colResult
            // 
            this.colResult.Caption = "Result";
            this.colResult.ColumnEdit = this.picResult;
            this.colResult.FieldName = "Result";
            this.colResult.Name = "colResult";
            this.colResult.Visible = true;
            this.colResult.VisibleIndex = 3;
            this.colResult.Width = 67;
            // 
            // picResult
            // 
            this.picResult.Name = "picResult";
            this.picResult.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            // 
            // colLog
            // 
            this.colLog.Caption = "Log";
            this.colLog.ColumnEdit = this.lnkLog;
            this.colLog.FieldName = "LogFile";
            this.colLog.Name = "colLog";
            this.colLog.Visible = true;
            this.colLog.VisibleIndex = 4;
            this.colLog.Width = 76;
            // 
            // lnkLog
            // 
            this.lnkLog.AutoHeight = false;
            this.lnkLog.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.lnkLog.Name = "lnkLog";
            this.lnkLog.SingleClick = true;
            // 
            // colprogressbar
            // 
            this.colprogressbar.Caption = "gridColumn1";
            this.colprogressbar.FieldName = "progressbar";
            this.colprogressbar.Name = "colprogressbar";
            // 
            // repositoryItemMarqueeProgressBar1
            // 
            this.repositoryItemMarqueeProgressBar1.Name = "repositoryItemMarqueeProgressBar1";
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.InsertGalleryImage("apply_16x16.png", "images/actions/apply_16x16.png", DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/apply_16x16.png"), 0);
            this.imageCollection1.Images.SetKeyName(0, "apply_16x16.png");
            this.imageCollection1.InsertGalleryImage("cancel_16x16.png", "images/actions/cancel_16x16.png", DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/cancel_16x16.png"), 1);
            this.imageCollection1.Images.SetKeyName(1, "cancel_16x16.png");
            this.imageCollection1.InsertGalleryImage("refresh2_16x16.png", "images/actions/refresh2_16x16.png", DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/refresh2_16x16.png"), 2);
            this.imageCollection1.Images.SetKeyName(2, "refresh2_16x16.png");
            // 
            // InstallerWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(869, 579);
            this.Controls.Add(this.wizardControl1);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "InstallerWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ObviRio";
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl1)).EndInit();
            this.wizardControl1.ResumeLayout(false);
            this.welcomeWizardPage1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.completionWizardPage1.ResumeLayout(false);
            this.completionWizardPage1.PerformLayout();
            this.pageComponents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkitms)).EndInit();
            this.wizPageInstall.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgInstall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvInstall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picResult)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lnkLog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMarqueeProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
