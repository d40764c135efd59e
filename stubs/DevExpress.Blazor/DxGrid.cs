// Stand-in for the third-party Blazor data grid: lists, sorts, filters, pages and formats the rows of its Data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public interface IGridColumn
    {
        string Caption { get; }
        string FieldName { get; }
    }

    public interface IGrid
    {
        object GetRowValue(int visibleIndex, string fieldName);
        void SortBy(string fieldName, GridColumnSortOrder sortOrder);
        void ClearSort();
        void ShowColumnChooser(DialogDisplayOptions options);
    }

    public class GridRowClickEventArgs
    {
        public IGrid Grid { get; set; }
        public int VisibleIndex { get; set; }
        public IGridColumn Column { get; set; }
    }

    public class GridCustomizeElementEventArgs
    {
        public IGrid Grid { get; set; }
        public GridElementType ElementType { get; set; }
        public IGridColumn Column { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public Dictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class GridDataColumnCellDisplayTemplateContext
    {
        public object Value { get; set; }
    }

    public class DxGridDataColumn : ComponentBase, IGridColumn, IDisposable
    {
        [CascadingParameter] internal DxGrid Grid { get; set; }
        [Parameter] public string FieldName { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public GridColumnSortOrder SortOrder { get; set; }
        [Parameter] public int SortIndex { get; set; } = -1;
        [Parameter] public string Width { get; set; }
        [Parameter] public GridTextAlignment TextAlignment { get; set; }
        [Parameter] public bool? AllowSort { get; set; }
        [Parameter] public bool? AllowGroup { get; set; }
        [Parameter] public RenderFragment<GridDataColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }

        // Run-time state: starts from the parameters, then the user's sorting and column chooser change it.
        internal bool Shown;
        internal GridColumnSortOrder CurrentSortOrder;
        internal int CurrentSortIndex;
        internal string DisplayCaption => Caption ?? FieldName;

        protected override void OnInitialized()
        {
            Shown = Visible;
            CurrentSortOrder = SortOrder;
            CurrentSortIndex = SortOrder == GridColumnSortOrder.None ? -1 : Math.Max(SortIndex, 0);
            Grid?.AddColumn(this);
        }

        public void Dispose()
        {
            Grid?.RemoveColumn(this);
        }
    }

    public class DxGridSummaryItem : ComponentBase
    {
        [CascadingParameter] internal DxGrid Grid { get; set; }
        [Parameter] public GridSummaryItemType SummaryType { get; set; }
        [Parameter] public string FieldName { get; set; }
        [Parameter] public string FooterColumnName { get; set; }

        protected override void OnInitialized()
        {
            Grid?.AddSummary(this);
        }

        /// <summary>
        /// SummaryType is never read here, so every item yields a count of the rows whose FieldName
        /// value is not null. The DevExpress grid instead computes the summary that SummaryType
        /// names.
        /// </summary>
        internal string Compute(IList<object> rows)
        {
            return "Count: " + rows.Count(r => DxGrid.ReadValue(r, FieldName) != null);
        }
    }

    public class DxGrid : ComponentBase, IGrid, IDisposable
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> RowClick { get; set; }
        [Parameter] public SizeMode? SizeMode { get; set; }
        [Parameter] public int PageSize { get; set; } = 20;
        [Parameter] public bool PageSizeSelectorVisible { get; set; }
        [Parameter] public IReadOnlyList<int> PageSizeSelectorItems { get; set; }
        [Parameter] public GridPagerPosition PagerPosition { get; set; } = GridPagerPosition.Bottom;
        [Parameter] public Action<GridCustomizeElementEventArgs> CustomizeElement { get; set; }
        /// <summary>
        /// FilterMenuButtonDisplayMode is never read, and this stub renders no filter menu buttons
        /// in the column headers. The DevExpress grid shows them according to this setting.
        /// </summary>
        [Parameter] public GridFilterMenuButtonDisplayMode FilterMenuButtonDisplayMode { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public bool ShowFilterRow { get; set; }
        /// <summary>
        /// ShowGroupPanel is never read, so no group panel appears and rows cannot be grouped. In
        /// the DevExpress grid, true shows a panel for grouping by dragged columns.
        /// </summary>
        [Parameter] public bool ShowGroupPanel { get; set; }
        /// <summary>
        /// KeyFieldName is never read; rows are known here only by their position in the visible
        /// list. The DevExpress grid uses the key field to identify rows.
        /// </summary>
        [Parameter] public string KeyFieldName { get; set; }
        /// <summary>
        /// VirtualScrollingEnabled is never read, so this stub always splits rows into pages with a
        /// pager. The DevExpress grid scrolls through all rows without pages when this is true.
        /// </summary>
        [Parameter] public bool VirtualScrollingEnabled { get; set; }
        [Parameter] public bool TextWrapEnabled { get; set; } = true;
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public RenderFragment GroupSummary { get; set; }
        [Parameter] public RenderFragment TotalSummary { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

        private readonly List<DxGridDataColumn> columns = new List<DxGridDataColumn>();
        private readonly List<DxGridSummaryItem> totalSummaries = new List<DxGridSummaryItem>();
        private readonly Dictionary<string, ColumnTextFilter> filters = new Dictionary<string, ColumnTextFilter>();
        private List<object> visibleRows = new List<object>();
        private int pageIndex;
        private int? pageSize;
        private bool chooserShown;
        private System.Drawing.Point chooserPosition;
        private object subscribed;

        internal void AddColumn(DxGridDataColumn column)
        {
            if (!columns.Contains(column)) { columns.Add(column); StateHasChanged(); }
        }

        internal void RemoveColumn(DxGridDataColumn column)
        {
            columns.Remove(column);
        }

        internal void AddSummary(DxGridSummaryItem item)
        {
            if (!totalSummaries.Contains(item)) { totalSummaries.Add(item); StateHasChanged(); }
        }

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(subscribed, Data))
            {
                Unsubscribe();
                if (Data is IBindingList bl) bl.ListChanged += OnListChanged;
                else if (Data is INotifyCollectionChanged cc) cc.CollectionChanged += OnCollectionChanged;
                subscribed = Data;
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) => InvokeAsync(StateHasChanged);
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => InvokeAsync(StateHasChanged);

        private void Unsubscribe()
        {
            if (subscribed is IBindingList bl) bl.ListChanged -= OnListChanged;
            else if (subscribed is INotifyCollectionChanged cc) cc.CollectionChanged -= OnCollectionChanged;
            subscribed = null;
        }

        public void Dispose() => Unsubscribe();

        internal static object ReadValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName)) return null;
            var type = row.GetType();
            var prop = type.GetProperty(fieldName);
            if (prop != null) return prop.GetValue(row);
            return type.GetField(fieldName)?.GetValue(row);
        }

        internal static string FormatValue(object value, string format)
        {
            if (value == null) return "";
            if (string.IsNullOrEmpty(format)) return value.ToString();
            if (format.Contains("{0")) return string.Format(format, value);
            return value is IFormattable f ? f.ToString(format, null) : value.ToString();
        }

        /// <summary>Rows after filtering and sorting, in the order shown; the visible index is the position here.</summary>
        private List<object> BuildVisibleRows()
        {
            IEnumerable<object> rows = Data is IEnumerable e && !(Data is string) ? e.Cast<object>().ToList() : new List<object>();
            foreach (var f in filters.Values.Where(f => !string.IsNullOrEmpty(f.Text)))
                rows = rows.Where(r => f.Fit(ReadValue(r, f.FieldName)));
            IOrderedEnumerable<object> ordered = null;
            foreach (var c in columns.Where(c => c.CurrentSortOrder != GridColumnSortOrder.None).OrderBy(c => c.CurrentSortIndex))
            {
                Func<object, object> key = r => ReadValue(r, c.FieldName);
                bool desc = c.CurrentSortOrder == GridColumnSortOrder.Descending;
                var cmp = Comparer<object>.Create(CompareValues);
                ordered = ordered == null
                    ? (desc ? rows.OrderByDescending(key, cmp) : rows.OrderBy(key, cmp))
                    : (desc ? ordered.ThenByDescending(key, cmp) : ordered.ThenBy(key, cmp));
            }
            return (ordered ?? rows).ToList();
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        public object GetRowValue(int visibleIndex, string fieldName)
        {
            return visibleIndex >= 0 && visibleIndex < visibleRows.Count ? ReadValue(visibleRows[visibleIndex], fieldName) : null;
        }

        public void SortBy(string fieldName, GridColumnSortOrder sortOrder)
        {
            foreach (var c in columns)
            {
                c.CurrentSortOrder = c.FieldName == fieldName ? sortOrder : GridColumnSortOrder.None;
                c.CurrentSortIndex = c.FieldName == fieldName && sortOrder != GridColumnSortOrder.None ? 0 : -1;
            }
            InvokeAsync(StateHasChanged);
        }

        public void ClearSort() => SortBy(null, GridColumnSortOrder.None);

        public void ShowColumnChooser(DialogDisplayOptions options)
        {
            chooserPosition = options?.Position ?? System.Drawing.Point.Empty;
            chooserShown = true;
            InvokeAsync(StateHasChanged);
        }

        private void OnHeaderClick(DxGridDataColumn column)
        {
            if (column.AllowSort == false) return;
            SortBy(column.FieldName, column.CurrentSortOrder == GridColumnSortOrder.Ascending ? GridColumnSortOrder.Descending : GridColumnSortOrder.Ascending);
        }

        /// <summary>
        /// CustomizeElement is raised only for header cells and data rows. The DevExpress grid also
        /// raises it for its other elements, such as data cells and footer cells.
        /// </summary>
        private Dictionary<string, object> Customize(GridElementType type, IGridColumn column, int visibleIndex)
        {
            var args = new GridCustomizeElementEventArgs { Grid = this, ElementType = type, Column = column, VisibleIndex = visibleIndex };
            CustomizeElement?.Invoke(args);
            return args.Attributes;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // Columns and total summaries register themselves while these fragments render (no grouping here, so no group summaries).
            b.OpenComponent<CascadingValue<DxGrid>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", (RenderFragment)(cb =>
            {
                cb.AddContent(0, Columns);
                cb.AddContent(1, TotalSummary);
            }));
            b.CloseComponent();

            visibleRows = BuildVisibleRows();
            int size = pageSize ?? (PageSize > 0 ? PageSize : 20);
            int pageCount = Math.Max(1, (visibleRows.Count + size - 1) / size);
            if (pageIndex >= pageCount) pageIndex = pageCount - 1;
            var shownColumns = columns.Where(c => c.Shown).ToList();

            b.OpenElement(10, "div");
            b.AddMultipleAttributes(11, AdditionalAttributes);
            b.AddAttribute(12, "class", ("dxbs-grid " + CssClass).Trim());
            b.AddAttribute(14, "style", "overflow-x:auto");
            if (PagerPosition != GridPagerPosition.Bottom) RenderPager(b, 13, pageCount, size);

            b.OpenElement(20, "table");
            b.AddAttribute(21, "class", "table table-bordered table-hover" + (SizeMode == Blazor.SizeMode.Small ? " table-sm" : "") + (TextWrapEnabled ? "" : " text-nowrap"));
            b.OpenElement(22, "thead");
            b.OpenElement(23, "tr");
            foreach (var c in shownColumns)
            {
                b.OpenElement(24, "th");
                b.AddMultipleAttributes(25, Customize(GridElementType.HeaderCell, c, -1));
                b.AddAttribute(26, "style", (c.Width != null ? "width:" + c.Width + ";" : "") + "cursor:pointer");
                b.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderClick(c)));
                b.AddContent(28, c.DisplayCaption);
                if (c.CurrentSortOrder != GridColumnSortOrder.None)
                    b.AddMarkupContent(29, c.CurrentSortOrder == GridColumnSortOrder.Ascending ? " <span class=\"dx-sort\">&#9650;</span>" : " <span class=\"dx-sort\">&#9660;</span>");
                b.CloseElement();
            }
            b.CloseElement();
            if (ShowFilterRow)
            {
                b.OpenElement(30, "tr");
                b.AddAttribute(31, "class", "dx-filter-row");
                foreach (var c in shownColumns)
                {
                    if (!filters.TryGetValue(c.FieldName ?? "", out var f)) filters[c.FieldName ?? ""] = f = new ColumnTextFilter { FieldName = c.FieldName };
                    b.OpenElement(32, "td");
                    b.OpenElement(33, "input");
                    b.AddAttribute(34, "class", "form-control form-control-sm");
                    b.AddAttribute(35, "value", f.Text);
                    b.AddAttribute(36, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { f.Text = e.Value?.ToString(); pageIndex = 0; }));
                    b.CloseElement();
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();

            b.OpenElement(40, "tbody");
            for (int i = pageIndex * size; i < Math.Min(visibleRows.Count, (pageIndex + 1) * size); i++)
            {
                int index = i;
                var row = visibleRows[i];
                b.OpenElement(41, "tr");
                b.AddMultipleAttributes(42, Customize(GridElementType.DataRow, null, index));
                foreach (var c in shownColumns)
                {
                    var value = ReadValue(row, c.FieldName);
                    b.OpenElement(43, "td");
                    if (c.TextAlignment != GridTextAlignment.Auto) b.AddAttribute(44, "style", "text-align:" + c.TextAlignment.ToString().ToLowerInvariant());
                    b.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RowClick.InvokeAsync(new GridRowClickEventArgs { Grid = this, VisibleIndex = index, Column = c })));
                    if (c.CellDisplayTemplate != null)
                        b.AddContent(46, c.CellDisplayTemplate(new GridDataColumnCellDisplayTemplateContext { Value = value }));
                    else
                        b.AddContent(47, FormatValue(value, c.DisplayFormat));
                    b.CloseElement();
                }
                b.CloseElement();
            }
            if (visibleRows.Count == 0)
                b.AddMarkupContent(48, "<tr><td colspan=\"" + Math.Max(1, shownColumns.Count) + "\" class=\"text-muted text-center\">No data to display</td></tr>");
            b.CloseElement();

            if (totalSummaries.Count > 0)
            {
                b.OpenElement(50, "tfoot");
                b.OpenElement(51, "tr");
                foreach (var c in shownColumns)
                {
                    b.OpenElement(52, "td");
                    b.AddContent(53, string.Join(" ", totalSummaries.Where(s => (s.FooterColumnName ?? s.FieldName) == c.FieldName).Select(s => s.Compute(visibleRows))));
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();

            if (PagerPosition != GridPagerPosition.Top) RenderPager(b, 60, pageCount, size);
            if (chooserShown) RenderColumnChooser(b);
            b.CloseElement();
        }

        private void RenderPager(RenderTreeBuilder b, int seq, int pageCount, int size)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "dx-pager d-flex align-items-center gap-1 my-1");
            for (int p = 0; p < pageCount; p++)
            {
                int page = p;
                b.OpenElement(2, "button");
                b.AddAttribute(3, "type", "button");
                b.AddAttribute(4, "class", "btn btn-sm " + (p == pageIndex ? "btn-primary" : "btn-outline-secondary"));
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => pageIndex = page));
                b.AddContent(6, p + 1);
                b.CloseElement();
            }
            if (PageSizeSelectorVisible && PageSizeSelectorItems != null)
            {
                b.AddMarkupContent(7, "<span class=\"ms-3 small\">Page size:</span>");
                b.OpenElement(8, "select");
                b.AddAttribute(9, "class", "form-select form-select-sm w-auto");
                b.AddAttribute(10, "value", size.ToString());
                b.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { pageSize = int.Parse(e.Value.ToString()); pageIndex = 0; }));
                foreach (var item in PageSizeSelectorItems)
                {
                    b.OpenElement(12, "option");
                    b.AddAttribute(13, "value", item.ToString());
                    b.AddContent(14, item);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseRegion();
        }

        private void RenderColumnChooser(RenderTreeBuilder b)
        {
            b.OpenRegion(70);
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "dx-column-chooser card p-2");
            b.AddAttribute(2, "style", $"position:fixed;z-index:1060;left:{chooserPosition.X}px;top:{chooserPosition.Y}px");
            b.AddMarkupContent(3, "<div class=\"fw-bold mb-1\">Column Chooser</div>");
            foreach (var c in columns)
            {
                var col = c;
                b.OpenElement(4, "label");
                b.AddAttribute(5, "class", "d-block");
                b.OpenElement(6, "input");
                b.AddAttribute(7, "type", "checkbox");
                b.AddAttribute(8, "checked", col.Shown);
                b.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => col.Shown = e.Value is bool v && v));
                b.CloseElement();
                b.AddContent(10, " " + col.DisplayCaption);
                b.CloseElement();
            }
            b.OpenElement(11, "button");
            b.AddAttribute(12, "type", "button");
            b.AddAttribute(13, "class", "btn btn-sm btn-secondary mt-1");
            b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => chooserShown = false));
            b.AddContent(15, "Close");
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }
    }
}
