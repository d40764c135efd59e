// Stand-in for the third-party editors: checked list box, split container and grid repository items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only three size modes exist in this stub, while the library's PictureSizeMode also has
    /// Squeeze, StretchHorizontal and StretchVertical.
    /// </summary>
    public enum PictureSizeMode
    {
        Clip,
        Stretch,
        Zoom
    }

    public class CheckedListBoxItem
    {
        public CheckState CheckState { get; set; }
        public string Description { get; set; }
        public object Tag { get; set; }

        public override string ToString()
        {
            return Description ?? "";
        }
    }

    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);
    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue)
        {
            Index = index;
            NewValue = newValue;
        }

        public int Index { get; }
        public CheckState NewValue { get; set; }
    }

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Controls;

    /// <summary>A list of items with check boxes; ItemChecking may cancel a change, ItemCheck follows it.</summary>
    public class CheckedListBoxControl : ListBox, ISupportInitialize
    {
        const int BoxSize = 13;

        public CheckedListBoxControl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = 20;
            IntegralHeight = false;
        }

        public event ItemCheckingEventHandler ItemChecking;
        public event ItemCheckEventHandler ItemCheck;

        public bool CheckOnClick { get; set; }

        public List<CheckedListBoxItem> CheckedItems =>
            Items.OfType<CheckedListBoxItem>().Where(x => x.CheckState == CheckState.Checked).ToList();

        public object GetItem(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] : null;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void ToggleItem(int index)
        {
            if (!(GetItem(index) is CheckedListBoxItem itm))
                return;
            var args = new ItemCheckingEventArgs(index, itm.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            ItemChecking?.Invoke(this, args);
            if (args.Cancel)
                return;
            itm.CheckState = args.NewValue;
            Invalidate(GetItemRectangle(index));
            ItemCheck?.Invoke(this, new ItemCheckEventArgs(index));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int i = IndexFromPoint(e.Location);
            if (i < 0 || e.Button != MouseButtons.Left)
                return;
            var r = GetItemRectangle(i);
            if (CheckOnClick || e.X < r.X + BoxSize + 6)
                ToggleItem(i);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedIndex >= 0)
                ToggleItem(SelectedIndex);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            e.DrawBackground();
            var itm = Items[e.Index] as CheckedListBoxItem;
            var box = new Rectangle(e.Bounds.X + 3, e.Bounds.Y + (e.Bounds.Height - BoxSize) / 2, BoxSize, BoxSize);
            ControlPaint.DrawCheckBox(e.Graphics, box, itm != null && itm.CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal);
            var textRect = new Rectangle(box.Right + 6, e.Bounds.Y, e.Bounds.Width - box.Right - 6, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), Font, textRect, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.DrawFocusRectangle();
        }
    }

    /// <summary>Two panels side by side with a movable splitter.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        int splitterPosition = -1;

        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set { splitterPosition = value; ApplySplitter(); }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            ApplySplitter();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplySplitter();
        }

        void ApplySplitter()
        {
            if (splitterPosition > 0 && splitterPosition < Width - Panel2MinSize - SplitterWidth)
                SplitterDistance = splitterPosition;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.XtraEditors.Controls;

    /// <summary>Tells a grid column how to draw its cells.</summary>
    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool ReadOnly { get; set; }
        public bool AutoHeight { get; set; } = true;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// This drawing hook exists only in the stub; the library draws cells through each editor's
        /// own painters and view info, not through a method on the repository item.
        /// </summary>
        public abstract void DrawCell(Graphics g, Rectangle bounds, object value, Font font);
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public override void DrawCell(Graphics g, Rectangle bounds, object value, Font font)
        {
            // Only boxed int values count here, and the range is fixed at 0 to 100. Any other
            // type, such as long or double, draws as 0%, while the library's bar converts numeric
            // values and scales them by its Minimum and Maximum properties.
            int percent = Math.Max(0, Math.Min(100, value is int i ? i : 0));
            var r = Rectangle.Inflate(bounds, -3, -4);
            g.DrawRectangle(Pens.Gray, r);
            g.FillRectangle(Brushes.LimeGreen, r.X + 1, r.Y + 1, (r.Width - 1) * percent / 100, r.Height - 1);
            TextRenderer.DrawText(g, percent + "%", font, r, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        public override void DrawCell(Graphics g, Rectangle bounds, object value, Font font)
        {
            var r = Rectangle.Inflate(bounds, -3, -4);
            g.DrawRectangle(Pens.Gray, r);
            // The offset comes from the clock at paint time, and nothing here schedules a repaint.
            // The bar therefore moves only when the grid is redrawn for some other reason, unlike
            // the library's marquee bar, which animates by itself.
            int x = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond / 20 % Math.Max(1, r.Width));
            g.FillRectangle(Brushes.LimeGreen, r.X + x, r.Y + 1, Math.Min(r.Width / 4, r.Right - r.X - x), r.Height - 1);
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public PictureSizeMode SizeMode { get; set; }

        public override void DrawCell(Graphics g, Rectangle bounds, object value, Font font)
        {
            if (!(value is Image img))
                return;
            var r = bounds;
            if (SizeMode != PictureSizeMode.Stretch)
            {
                float scale = SizeMode == PictureSizeMode.Zoom ? Math.Min((float)bounds.Width / img.Width, (float)bounds.Height / img.Height) : 1f;
                int w = (int)(img.Width * scale), h = (int)(img.Height * scale);
                r = new Rectangle(bounds.X + (bounds.Width - w) / 2, bounds.Y + (bounds.Height - h) / 2, w, h);
            }
            g.DrawImage(img, r);
        }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItem
    {
        public Color LinkColor { get; set; } = Color.Blue;
        /// <summary>
        /// This stub stores the value but never reads it; in the library it makes a single click
        /// open the link.
        /// </summary>
        public bool SingleClick { get; set; }

        public override void DrawCell(Graphics g, Rectangle bounds, object value, Font font)
        {
            using (var f = new Font(font, FontStyle.Underline))
                TextRenderer.DrawText(g, value?.ToString() ?? "", f, bounds, LinkColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    public class RepositoryItemCollection : List<RepositoryItem>
    {
    }
}
