// Stand-in for the third-party wizard control: pages shown one at a time with Back/Next/Cancel buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public enum WizardStyle
    {
        Wizard97,
        WizardAero
    }

    public delegate void WizardPageChangedEventHandler(object sender, WizardPageChangedEventArgs e);
    public delegate void WizardCommandButtonClickEventHandler(object sender, WizardCommandButtonClickEventArgs e);

    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(BaseWizardPage page)
        {
            Page = page;
        }

        public BaseWizardPage Page { get; }
    }

    public class WizardCommandButtonClickEventArgs : EventArgs
    {
        public WizardCommandButtonClickEventArgs(BaseWizardPage page)
        {
            Page = page;
        }

        public BaseWizardPage Page { get; }
        public bool Handled { get; set; }
    }

    /// <summary>A page of the wizard; its AllowNext/AllowBack drive the wizard's buttons.</summary>
    public class BaseWizardPage : Panel
    {
        bool allowNext = true;
        bool allowBack = true;

        internal WizardControl Owner;

        public bool AllowNext
        {
            get { return allowNext; }
            set { allowNext = value; Owner?.UpdateButtons(); }
        }

        public bool AllowBack
        {
            get { return allowBack; }
            set { allowBack = value; Owner?.UpdateButtons(); }
        }

        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Owner?.UpdateHeader(); }
        }

        internal virtual string HeaderDescription => "";
    }

    public class WizardPage : BaseWizardPage
    {
        public string DescriptionText { get; set; } = "";

        internal override string HeaderDescription => DescriptionText;
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
        public string IntroductionText { get; set; } = "";
        /// <summary>
        /// This stub never shows ProceedText, unlike the library's welcome page, which displays it
        /// near the bottom.
        /// </summary>
        public string ProceedText { get; set; } = "";

        internal override string HeaderDescription => IntroductionText;
    }

    public class CompletionWizardPage : BaseWizardPage
    {
        public string FinishText { get; set; } = "";

        internal override string HeaderDescription => FinishText;
    }

    public class WizardPageCollection : List<BaseWizardPage>
    {
        readonly WizardControl owner;

        internal WizardPageCollection(WizardControl owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only AddRange is hidden from the base list. Pages added with Add or Insert get no owner
        /// and are not moved into the content panel unless they are also added as child controls,
        /// whereas the library accepts pages through any of its collection methods.
        /// </summary>
        public new void AddRange(IEnumerable<BaseWizardPage> pages)
        {
            base.AddRange(pages);
            owner.PagesChanged();
        }
    }

    /// <summary>Shows one page at a time with a header and Back/Next/Cancel buttons.</summary>
    public class WizardControl : Control, ISupportInitialize
    {
        readonly Panel header = new Panel();
        readonly Label lblTitle = new Label();
        readonly Label lblDescription = new Label();
        readonly Label lblWizardText = new Label();
        readonly Panel content = new Panel();
        readonly Panel footer = new Panel();
        readonly Button btnBack = new Button();
        readonly Button btnNext = new Button();
        readonly Button btnCancel = new Button();
        BaseWizardPage selectedPage;
        string nextText = "Next";

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);

            lblTitle.Font = new Font(SystemFonts.DefaultFont.FontFamily, 12f, FontStyle.Bold);
            lblTitle.SetBounds(12, 8, 600, 24);
            lblDescription.SetBounds(14, 34, 700, 20);
            lblWizardText.Dock = DockStyle.Left;
            lblWizardText.AutoSize = true;
            lblWizardText.Padding = new Padding(8, 12, 0, 0);
            header.Dock = DockStyle.Top;
            header.Height = 60;
            header.BackColor = Color.White;
            header.Controls.Add(lblTitle);
            header.Controls.Add(lblDescription);

            btnBack.Name = "btnBack";
            btnBack.Text = "< Back";
            btnNext.Name = "btnNext";
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            footer.Dock = DockStyle.Bottom;
            footer.Height = 44;
            footer.Controls.Add(lblWizardText);
            foreach (var b in new[] { btnBack, btnNext, btnCancel })
            {
                b.Size = new Size(88, 26);
                b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                footer.Controls.Add(b);
            }
            footer.Resize += (s, e) => LayoutButtons();
            btnBack.Click += (s, e) => Back();
            btnNext.Click += (s, e) => Next();
            btnCancel.Click += (s, e) => FindForm()?.Close();

            content.Dock = DockStyle.Fill;
            base.Controls.Add(content);
            base.Controls.Add(header);
            base.Controls.Add(footer);
            ControlAdded += (s, e) => MovePage(e.Control);
        }

        public event WizardPageChangedEventHandler SelectedPageChanged;
        public event CancelEventHandler FinishClick;
        public event WizardCommandButtonClickEventHandler NextClick;

        public WizardPageCollection Pages { get; }

        /// <summary>
        /// This stub stores the style but never reads it, so both values give the same layout,
        /// while in the library the style changes the wizard's look.
        /// </summary>
        public WizardStyle WizardStyle { get; set; }

        public string NextText
        {
            get { return nextText; }
            set { nextText = value; UpdateButtons(); }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; lblWizardText.Text = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            if (selectedPage == null && Pages.Count > 0)
                SelectPage(Pages[0]);
        }

        void MovePage(Control c)
        {
            if (c is BaseWizardPage page)
            {
                page.Owner = this;
                page.Dock = DockStyle.Fill;
                page.Visible = page == selectedPage;
                content.Controls.Add(page);
            }
        }

        internal void PagesChanged()
        {
            foreach (var page in Pages)
                MovePage(page);
        }

        void SelectPage(BaseWizardPage page)
        {
            if (page == null || page == selectedPage)
                return;
            selectedPage = page;
            foreach (var p in Pages)
                p.Visible = p == page;
            UpdateHeader();
            UpdateButtons();
            SelectedPageChanged?.Invoke(this, new WizardPageChangedEventArgs(page));
            UpdateButtons();
        }

        bool IsLastPage => selectedPage != null && Pages.IndexOf(selectedPage) == Pages.Count - 1;

        void Next()
        {
            if (selectedPage == null || !selectedPage.AllowNext)
                return;
            if (IsLastPage)
            {
                var ce = new CancelEventArgs();
                FinishClick?.Invoke(this, ce);
                if (!ce.Cancel)
                    FindForm()?.Close();
                return;
            }
            var e = new WizardCommandButtonClickEventArgs(selectedPage);
            NextClick?.Invoke(this, e);
            if (!e.Handled)
                SelectPage(Pages[Pages.IndexOf(selectedPage) + 1]);
        }

        void Back()
        {
            int i = Pages.IndexOf(selectedPage);
            if (i > 0 && selectedPage.AllowBack)
                SelectPage(Pages[i - 1]);
        }

        internal void UpdateHeader()
        {
            lblTitle.Text = selectedPage?.Text ?? "";
            lblDescription.Text = selectedPage?.HeaderDescription ?? "";
        }

        internal void UpdateButtons()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateButtons));
                return;
            }
            int i = selectedPage == null ? -1 : Pages.IndexOf(selectedPage);
            btnBack.Enabled = i > 0 && selectedPage.AllowBack;
            btnNext.Enabled = selectedPage != null && selectedPage.AllowNext;
            btnNext.Text = IsLastPage ? "Finish" : nextText;
            btnCancel.Enabled = !IsLastPage;
        }

        void LayoutButtons()
        {
            int x = footer.Width - 8;
            foreach (var b in new[] { btnCancel, btnNext, btnBack })
            {
                x -= b.Width + 6;
                b.Location = new Point(x, 9);
            }
        }
    }
}
