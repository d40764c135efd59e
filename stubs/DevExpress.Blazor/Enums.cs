// Stand-in for the third-party Blazor controls' enums and small types that the alerts hub names.
using System.Drawing;

namespace DevExpress.Blazor
{
    public enum SizeMode { Small }
    public enum GridPagerPosition { Top, Bottom, TopAndBottom }
    public enum GridFilterMenuButtonDisplayMode { Default, Always }
    public enum GridSummaryItemType { Count }
    public enum GridColumnSortOrder { None, Ascending, Descending }
    public enum GridTextAlignment { Auto, Center }
    public enum GridElementType { HeaderCell, DataRow }
    public enum ButtonRenderStyle { Primary, Secondary }
    public enum ToolbarItemAlignment { Left, Right }

    /// <summary>Where a dialog of a control (such as the grid's column chooser) opens.</summary>
    public class DialogDisplayOptions
    {
        public Point Position { get; }
        public DialogDisplayOptions(Point position)
        {
            Position = position;
        }
    }

    /// <summary>Tree view control; the hub only keeps a field of this type.</summary>
    public class DxTreeView : Microsoft.AspNetCore.Components.ComponentBase
    {
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>Text filter of one grid column, as typed into the grid's filter row.</summary>
    public class ColumnTextFilter
    {
        public string FieldName { get; set; }
        public string Text { get; set; }

        public bool Fit(object value)
        {
            return string.IsNullOrEmpty(Text) || (value?.ToString() ?? "").Contains(Text, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace DevExpress.Data.Linq
{
    /// <summary>Data source over a query, listed by the grid as it enumerates.</summary>
    public class EntityInstantFeedbackSource : System.Collections.IEnumerable, System.IDisposable
    {
        private System.Linq.IQueryable source;
        public EntityInstantFeedbackSource(System.Linq.IQueryable source)
        {
            this.source = source;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return (source ?? System.Linq.Queryable.AsQueryable(System.Linq.Enumerable.Empty<object>())).GetEnumerator();
        }
        public void Dispose()
        {
            source = null;
        }
    }
}
