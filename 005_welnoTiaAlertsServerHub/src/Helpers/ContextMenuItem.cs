/*
 * Plain settings holder for one DevExpress grid context-menu entry: item type, label, enabled and
 * visible flags, a group break that defaults off, and CSS classes.
 */
using DevExpress.Blazor;

namespace welnoTia.Alerts.ServerHub.Helpers 
    
    
    {
    public class ContextMenuItem
    {
        public GridContextMenuItemType ItemType { get; set; }
        public String Text { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool BeginGroup { get; set; } = false;
        public string? CssClass { get; set; }
        public string? IconCssClass { get; set; }
    }
}
