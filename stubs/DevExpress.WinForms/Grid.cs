// Stand-in for the third-party data grid: a control that lists a data source's rows in columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public RepositoryItem ColumnEdit { get; set; }
    }

    public class GridColumnCollection : List<GridColumn>
    {
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class ViewCollection : List<BaseView>
    {
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRow => RowHandle != GridControl.InvalidRowHandle;
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        /// <summary>
        /// This stub reads neither flag, so no detail buttons or group panel are drawn whatever
        /// their values; the library shows the group panel by default.
        /// </summary>
        public bool ShowDetailButtons { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
    }

    /// <summary>The grid's view: its columns and the row/cell access the code uses. Row handles are data source indexes.</summary>
    public class GridView : BaseView
    {
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public event MouseEventHandler MouseDown;

        internal void RaiseMouseDown(MouseEventArgs e)
        {
            MouseDown?.Invoke(this, e);
        }

        /// <summary>
        /// A DataTable or another IListSource is not an IList, so such a data source shows no rows
        /// in this stub, while the library's grid binds to it.
        /// </summary>
        internal IList Rows => GridControl?.DataSource as IList;

        internal int RowCount => Rows?.Count ?? 0;

        internal IEnumerable<GridColumn> VisibleColumns =>
            Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        /// <summary>
        /// Handles always equal data source indexes here because nothing sorts, filters or groups.
        /// In the library they differ once rows are sorted or grouped.
        /// </summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            return dataSourceIndex >= 0 && dataSourceIndex < RowCount ? dataSourceIndex : GridControl.InvalidRowHandle;
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < RowCount ? rowHandle : -1;
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < RowCount ? Rows[rowHandle] : null;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            var row = GetRow(rowHandle);
            var prop = row == null ? null : TypeDescriptor.GetProperties(row)[column.FieldName];
            return prop?.GetValue(row);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var row = GetRow(rowHandle);
            var prop = row == null ? null : TypeDescriptor.GetProperties(row)[column.FieldName];
            if (prop == null)
                return;
            prop.SetValue(row, value);
            GridControl?.RefreshRows();
        }

        public GridHitInfo CalcHitInfo(Point pt)
        {
            var hit = new GridHitInfo();
            if (GridControl == null)
                return hit;
            int row = (pt.Y - GridControl.HeaderHeight) / GridControl.RowHeight;
            if (pt.Y >= GridControl.HeaderHeight && row < RowCount)
            {
                hit.RowHandle = row;
            }
            int x = 0;
            foreach (var col in VisibleColumns)
            {
                if (pt.X >= x && pt.X < x + col.Width)
                    hit.Column = col;
                x += col.Width;
            }
            return hit;
        }
    }
}

namespace DevExpress.XtraGrid
{
    /// <summary>Draws the main view's visible columns over the rows of its data source.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue + 1;
        internal readonly int HeaderHeight = 24;
        internal readonly int RowHeight = 24;
        object dataSource;

        public GridControl()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        /// <summary>
        /// Setting MainView here does not attach the view, so it has no rows until its GridControl
        /// is set or ForceInitialize runs.
        /// </summary>
        public BaseView MainView { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ViewCollection ViewCollection { get; } = new ViewCollection();

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource is IBindingList old)
                    old.ListChanged -= OnListChanged;
                dataSource = value;
                if (dataSource is IBindingList list)
                    list.ListChanged += OnListChanged;
                RefreshRows();
            }
        }

        GridView View => MainView as GridView;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ForceInitialize()
        {
            if (View != null)
                View.GridControl = this;
            RefreshRows();
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshRows();
        }

        internal void RefreshRows()
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(new Action(Invalidate));
            else
                Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            View?.RaiseMouseDown(e);
        }

        /// <summary>
        /// Every row is drawn with no scrolling and no selection or focus highlight, so rows below
        /// the control's height can't be reached, unlike in the library's grid.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var view = View;
            if (view == null)
                return;
            var g = e.Graphics;
            int x = 0;
            foreach (var col in view.VisibleColumns)
            {
                var hr = new Rectangle(x, 0, col.Width, HeaderHeight);
                g.FillRectangle(SystemBrushes.Control, hr);
                g.DrawRectangle(SystemPens.ControlDark, hr);
                TextRenderer.DrawText(g, col.Caption, Font, Rectangle.Inflate(hr, -4, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                for (int r = 0; r < view.RowCount; r++)
                {
                    var cr = new Rectangle(x, HeaderHeight + r * RowHeight, col.Width, RowHeight);
                    g.DrawRectangle(Pens.Gainsboro, cr);
                    object value = view.GetRowCellValue(r, col);
                    if (col.ColumnEdit != null)
                        col.ColumnEdit.DrawCell(g, Rectangle.Inflate(cr, -2, 0), value, Font);
                    else
                        TextRenderer.DrawText(g, value?.ToString() ?? "", Font, Rectangle.Inflate(cr, -4, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                }
                x += col.Width;
            }
        }
    }
}
