/*
 * Shows the current alerts in a grid page and keeps that grid in step with the alert manager. On
 * initialization it makes sure the hub client is set up, copies the manager's current alerts into
 * a BindingList and subscribes to the ConfigManager's new-alert and alerts-removed events. Those
 * handlers change the list and the "Alerts (n)" caption on the component's dispatcher and then ask
 * for a re-render, and Dispose detaches them again. BuildRenderTree lays out a caption, a
 * DevExpress grid over the list with a right-click menu container, and a popup that shows the
 * image of a clicked row. The page's JS module is imported once rendering has happened.
 */
#pragma warning disable 1591

namespace welnoTia.Alerts.ServerHub.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.JSInterop;
    using DevExpress.Blazor;
    using SolvaVex.Core.Constructs;
    using welnoTia.Alerts.ServerHub.Components;
    using welnoTia.Alerts.Shared.Managers;
    using welnoTia.Alerts.ServerHub.Helpers;

    /// <summary>
    /// The page is reached at /Alerts and is built entirely in code through BuildRenderTree,
    /// without markup.
    /// </summary>
    [Route("/Alerts")]
    public class Alerts : ComponentBase, IDisposable
    {
        #region Injections

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private IWebHostEnvironment Environment { get; set; }
        [Inject]
        NavigationManager Navigation { get; set; }

        /// <summary>
        /// Shared manager that supplies the hub client, the alert list, the add and remove events
        /// and the logger used by every catch block here.
        /// </summary>
        [Inject]
        MasterManager master { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Passed as the class name on every ClientLogger.LogError call, so log entries from this
        /// page can be told apart.
        /// </summary>
        private string ClassName = "AlertView";

        private int ActiveTabIndex { get; set; }

        /// <summary>
        /// Guards the calls that schedule changes to alertViewModels; the changes themselves run
        /// later inside InvokeAsync.
        /// </summary>
        private object alertViewModelsLock = new object();
        private IGrid alertGrid { get; set; }
        /// <summary>
        /// The grid's data source; GetWelnotiaAlerts fills it and the two event handlers add to it
        /// or remove from it. Its Count feeds the caption text.
        /// </summary>
        BindingList<welnoTiaAlert_Lite> alertViewModels = new BindingList<welnoTiaAlert_Lite>();
        /// <summary>
        /// Filled by a reference capture during rendering and used by Grid_CustomizeElement to open
        /// the right-click menu.
        /// </summary>
        private GridContextMenuContainer ContextMenuContainer { get; set; }
        private DxPopup popup { get; set; }

        /// <summary>
        /// Holds the imported Alerts.razor.js module; it stays null until OnAfterRenderAsync has
        /// finished its import.
        /// </summary>
        Microsoft.JSInterop.IJSObjectReference JsRef;

        List<string> alertImages = new List<string>();

        int LiveCount = 0;
        string LiveTabName = "Live";

        /// <summary>
        /// Header text, rebuilt as "Alerts (n)" each time the list changes; with 3 alerts loaded it
        /// reads "Alerts (3)".
        /// </summary>
        string CaptionName = "Alerts (0)";
        #endregion

        #region Initialisation

        /// <summary>
        /// Constructor
        /// </summary>
        public Alerts()
        {
        }

        /// <summary>
        /// OnInit
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            string MethodName = "OnInitializedAsync";

            try
            {
                // Sets up the hub client against the app's base URI only when it reports that it
                // has not been initialised yet, so re-opening the page does not set it up a second
                // time.
                if(master == null || master.HubClientManager.IsInit == false)
                {
                     master.HubClientManager.Initialise(Navigation.BaseUri);
                }

                // The current alerts are loaded before the handlers are attached, so later events
                // add to or remove from an already filled list.
                GetWelnotiaAlerts();

                // These subscriptions tie this page instance to the ConfigManager events until
                // Dispose removes them.
                master.ConfigManager.OnNewAlertReceived += OnNewAlertReceived;
                master.ConfigManager.OnAlertsRemoved += OnAlertsRemoved;
            }
            catch (Exception ex)
            {
                // Errors are logged through the manager when it exists and written to the console
                // otherwise. Either way the page still renders, possibly with an empty grid.
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }

        }

        #endregion

        #region Layout

        /// <summary>
        /// Builds the page: caption, alert grid with context menu and the image popup
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer on each builder call is the sequence number Blazor uses to diff renders.
            // Each must stay fixed for its place in this code, so edits should add new numbers
            // instead of renumbering.
            builder.OpenElement(0, "h3");
            builder.AddContent(1, CaptionName);
            builder.CloseElement();
            // Static whitespace between the caption and the card, matching the spacing the layout
            // expects.
            builder.AddMarkupContent(2, "\r\n\r\n");

            // A Bootstrap card wraps the grid and the context menu container; its ChildContent and
            // the CardBody's ChildContent are nested render fragments.
            builder.OpenComponent<BlazorBootstrap.Card>(3);
            builder.AddAttribute(4, "Class", "tabs-border-top-0 tabs-border-radius-top-0");
            builder.AddAttribute(5, "Style", "width:100%");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<BlazorBootstrap.CardBody>(7);
                cardBuilder.AddAttribute(8, "Style", "width:100%");
                cardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenComponent<DxGrid>(10);
                    // The grid is bound straight to the BindingList. Adding or removing items
                    // there, followed by StateHasChanged, is what refreshes the rows.
                    bodyBuilder.AddAttribute(11, "Data", alertViewModels);
                    // Each row click goes to OnRowClick, which reacts only when the click lands in
                    // the Image column.
                    bodyBuilder.AddAttribute(12, "RowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, new Action<GridRowClickEventArgs>(OnRowClick)));
                    bodyBuilder.AddAttribute(13, "SizeMode", SizeMode.Small);
                    bodyBuilder.AddAttribute(14, "PageSize", 10);
                    bodyBuilder.AddAttribute(15, "PageSizeSelectorVisible", true);
                    bodyBuilder.AddAttribute(16, "PageSizeSelectorItems", new int[] { 10, 20, 50, 75, 100 });
                    bodyBuilder.AddAttribute(17, "PagerPosition", GridPagerPosition.TopAndBottom);
                    bodyBuilder.AddAttribute(18, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(Grid_CustomizeElement));
                    // Stops the browser's own context menu on the grid, so the right-click menu
                    // attached in Grid_CustomizeElement is the one shown.
                    bodyBuilder.AddEventPreventDefaultAttribute(19, "oncontextmenu", true);
                    bodyBuilder.AddAttribute(20, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
                    bodyBuilder.AddAttribute(21, "CssClass", "ch-480");
                    bodyBuilder.AddAttribute(22, "ShowFilterRow", false);
                    bodyBuilder.AddAttribute(23, "ShowGroupPanel", true);
                    // FinalEventID identifies rows in the grid, and the group and total summaries
                    // below count this field.
                    bodyBuilder.AddAttribute(24, "KeyFieldName", "FinalEventID");
                    bodyBuilder.AddAttribute(25, "VirtualScrollingEnabled", false);
                    bodyBuilder.AddAttribute(26, "TextWrapEnabled", true);
                    bodyBuilder.AddAttribute(27, "Columns", (RenderFragment)(columnsBuilder =>
                    {
                        // These ID columns are bound but hidden (Visible false), so their values
                        // are kept in the grid without taking up space on screen.
                        columnsBuilder.OpenComponent<DxGridDataColumn>(28);
                        columnsBuilder.AddAttribute(29, "FieldName", "MilestoneServerId");
                        columnsBuilder.AddAttribute(30, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(31, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(32);
                        columnsBuilder.AddAttribute(33, "FieldName", "ProcessingServerId");
                        columnsBuilder.AddAttribute(34, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(35, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(36);
                        columnsBuilder.AddAttribute(37, "FieldName", "welnoTiaServerID");
                        columnsBuilder.AddAttribute(38, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(39, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(40);
                        columnsBuilder.AddAttribute(41, "FieldName", "ExternalSystemDeviceId");
                        columnsBuilder.AddAttribute(42, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(43, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(44);
                        columnsBuilder.AddAttribute(45, "FieldName", "FinalEventID");
                        columnsBuilder.AddAttribute(46, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(47, "\r\n\r\n                ");

                        columnsBuilder.OpenComponent<DxGridDataColumn>(48);
                        columnsBuilder.AddAttribute(49, "FieldName", "MilestoneServerName");
                        columnsBuilder.AddAttribute(50, "Caption", "MS Server");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(51, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(52);
                        columnsBuilder.AddAttribute(53, "FieldName", "ProcessingServerName");
                        columnsBuilder.AddAttribute(54, "Caption", "PS");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(55, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(56);
                        columnsBuilder.AddAttribute(57, "FieldName", "welnoTiaServerName");
                        columnsBuilder.AddAttribute(58, "Caption", "VP");
                        columnsBuilder.AddAttribute(59, "Visible", false);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(60, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(61);
                        columnsBuilder.AddAttribute(62, "FieldName", "CameraName");
                        columnsBuilder.AddAttribute(63, "Caption", "Camera");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(64, "\r\n\r\n                ");

                        // Sorting is fixed to AlertTimeUTC descending with SortIndex 0. Newest
                        // alerts are listed first even though new ones are appended to the end of
                        // the list. "G" shows the general date and long time format.
                        columnsBuilder.OpenComponent<DxGridDataColumn>(65);
                        columnsBuilder.AddAttribute(66, "FieldName", "AlertTimeUTC");
                        columnsBuilder.AddAttribute(67, "Caption", "AlertTime");
                        columnsBuilder.AddAttribute(68, "DisplayFormat", "G");
                        columnsBuilder.AddAttribute(69, "SortOrder", GridColumnSortOrder.Descending);
                        columnsBuilder.AddAttribute(70, "SortIndex", 0);
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(71, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(72);
                        columnsBuilder.AddAttribute(73, "FieldName", "AppliedRule");
                        columnsBuilder.AddAttribute(74, "Caption", "Rule");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(75, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(76);
                        columnsBuilder.AddAttribute(77, "FieldName", "EventTypeName");
                        columnsBuilder.AddAttribute(78, "Caption", "Event Type");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(79, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(80);
                        columnsBuilder.AddAttribute(81, "FieldName", "ActionApplied");
                        columnsBuilder.AddAttribute(82, "Caption", "Action");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(83, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(84);
                        columnsBuilder.AddAttribute(85, "FieldName", "Detected");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(86, "\r\n                ");
                        columnsBuilder.OpenComponent<DxGridDataColumn>(87);
                        columnsBuilder.AddAttribute(88, "FieldName", "FirstImageUri");
                        columnsBuilder.AddAttribute(89, "Caption", "Image");
                        columnsBuilder.AddAttribute(90, "Width", "70px");
                        // Renders a 50x50 img whose src is the row's FirstImageUri value. The
                        // column caption "Image" is the text OnRowClick checks for.
                        columnsBuilder.AddAttribute(91, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cellBuilder =>
                        {
                            cellBuilder.OpenElement(92, "img");
                            cellBuilder.AddAttribute(93, "class", "datagridRow");
                            cellBuilder.AddAttribute(94, "src", context.Value);
                            cellBuilder.AddAttribute(95, "width", "50");
                            cellBuilder.AddAttribute(96, "height", "50");
                            cellBuilder.CloseElement();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    // Each group in the group panel shows a count of its rows.
                    bodyBuilder.AddAttribute(97, "GroupSummary", (RenderFragment)(summaryBuilder =>
                    {
                        summaryBuilder.OpenComponent<DxGridSummaryItem>(98);
                        summaryBuilder.AddAttribute(99, "SummaryType", GridSummaryItemType.Count);
                        summaryBuilder.AddAttribute(100, "FieldName", "FinalEventID");
                        summaryBuilder.CloseComponent();
                    }));
                    // The footer shows the total row count, placed under the MilestoneServerName
                    // column.
                    bodyBuilder.AddAttribute(101, "TotalSummary", (RenderFragment)(summaryBuilder =>
                    {
                        summaryBuilder.OpenComponent<DxGridSummaryItem>(102);
                        summaryBuilder.AddAttribute(103, "SummaryType", GridSummaryItemType.Count);
                        summaryBuilder.AddAttribute(104, "FieldName", "FinalEventID");
                        summaryBuilder.AddAttribute(105, "FooterColumnName", "MilestoneServerName");
                        summaryBuilder.CloseComponent();
                    }));
                    // After the grid renders, the captured instance is stored in alertGrid.
                    bodyBuilder.AddComponentReferenceCapture(106, value => alertGrid = (DxGrid)value);
                    bodyBuilder.CloseComponent();
                    bodyBuilder.AddMarkupContent(107, "\r\n\r\n        ");

                    bodyBuilder.OpenComponent<GridContextMenuContainer>(108);
                    // Passes alertGrid as it stands during this render. On the first render the
                    // capture above has not run yet, so the container gets the grid only on a
                    // later render.
                    bodyBuilder.AddAttribute(109, "Grid", alertGrid);
                    bodyBuilder.AddComponentReferenceCapture(110, value => ContextMenuContainer = (GridContextMenuContainer)value);
                    bodyBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(111, "\r\n\r\n ");

            // Image popup. Visible is bound to PopupVisible, and VisibleChanged writes back to it,
            // so closing it by Escape, the close button or OK keeps the field in step.
            builder.OpenComponent<DxPopup>(112);
            builder.AddAttribute(113, "AllowResize", true);
            builder.AddAttribute(114, "AllowDrag", true);
            builder.AddAttribute(115, "ShowCloseButton", true);
            builder.AddAttribute(116, "CloseOnEscape", true);
            builder.AddAttribute(117, "HeaderText", "Image");
            builder.AddAttribute(118, "ShowFooter", true);
            builder.AddAttribute(119, "Width", "40vw");
            builder.AddAttribute(120, "Height", "40vw");
            builder.AddAttribute(121, "SizeMode", SizeMode.Small);
            builder.AddAttribute(122, "Visible", PopupVisible);
            builder.AddAttribute(123, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(value => PopupVisible = value)));
            builder.AddAttribute(124, "BodyContentTemplate", (RenderFragment<IPopupElementInfo>)(context => popupBuilder =>
            {
                popupBuilder.OpenComponent<SingleImageViewer>(125);
                // The viewer shows whatever URI OnRowClick last stored in selectedImageUri.
                popupBuilder.AddAttribute(126, "imguri", selectedImageUri);
                popupBuilder.CloseComponent();
                popupBuilder.AddMarkupContent(127, "\"\r\n        ");
            }));
            builder.AddAttribute(128, "FooterContentTemplate", (RenderFragment<IPopupElementInfo>)(context => popupBuilder =>
            {
                popupBuilder.OpenComponent<DxButton>(129);
                popupBuilder.AddAttribute(130, "CssClass", "popup-button my-1 ms-2");
                popupBuilder.AddAttribute(131, "RenderStyle", ButtonRenderStyle.Secondary);
                popupBuilder.AddAttribute(132, "Text", "OK");
                // OK closes the popup through the template's close callback instead of setting
                // PopupVisible directly.
                popupBuilder.AddAttribute(133, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, context.CloseCallback));
                popupBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(134, value => popup = (DxPopup)value);
            builder.CloseComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// OnAfterRenderAsync
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            string MethodName = "OnAfterRenderAsync";
            try
            {
                // The page script module is imported once, after rendering, because JS interop is
                // not available before the first render completes.
                JsRef ??= await JS.InvokeAsync<IJSObjectReference>("import", "./Pages/Alerts.razor.js");
                firstRender = false;
            }
            catch (Exception ex)
            {
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The manager outlives the page: its handlers are removed when the page closes.
        /// </summary>
        public void Dispose()
        {
            // These must match the subscriptions made in OnInitializedAsync. Otherwise the manager
            // keeps a reference to this page and keeps calling its handlers after the page is
            // closed.
            master.ConfigManager.OnNewAlertReceived -= OnNewAlertReceived;
            master.ConfigManager.OnAlertsRemoved -= OnAlertsRemoved;
        }

        /// <summary>
        /// Backs the popup's two-way Visible binding; OnRowClick flips it.
        /// </summary>
        bool PopupVisible;
        string selectedImageUri = "";

        /// <summary>
        /// When the image cell of a row is clicked, toggles the popup showing that image
        /// </summary>
        /// <param name="e"></param>
        void OnRowClick(GridRowClickEventArgs e)
        {
            string MethodName = "OnRowClick";

            try
            {
                // Cleared on every row click, so a click outside the Image column leaves no
                // earlier image selected.
                selectedImageUri = "";
                // Only clicks on the column captioned "Image" act. Clicks on other cells do
                // nothing more than clear the selection.
                if (e.Column.Caption == "Image")
                {
                    // Appending "" turns a null cell value into an empty string instead of a null
                    // URI.
                    selectedImageUri = e.Grid.GetRowValue(e.VisibleIndex, "FirstImageUri") + "";

                    // Clicking an image flips the popup. Clicking row A's image opens it showing
                    // A, and a second image click closes it even if it is on another row.
                    if(PopupVisible == true)
                    {
                        PopupVisible = false;
                    }
                    else if (PopupVisible == false)
                    {
                        PopupVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }

        }

        #endregion

        #region Events

        #region Internal Events
        /// <summary>
        /// Loads the current alerts into the grid
        /// </summary>
        void GetWelnotiaAlerts()
        {
            string MethodName = "OnNewAlertReceived";

            try
            {
                // The lock is held only while the work is handed to InvokeAsync. The returned task
                // is not awaited, so an error inside the action does not reach this catch block.
                lock (alertViewModelsLock)
                {
                    InvokeAsync(new Action(() =>
                    {
                        // Takes a fresh copy of the alerts from the manager and replaces the whole
                        // list with it, so calling this again does not produce duplicates.
                        List<welnoTiaAlert_Lite> iAlerts = master.ConfigManager.GetWelnotiaAlerts();

                        alertViewModels.Clear();
                        foreach (welnoTiaAlert_Lite IA in iAlerts)
                            alertViewModels.Add(IA);

                        // No StateHasChanged here; when this runs during initialization, the
                        // page's next render shows the filled list.
                        CaptionName = "Alerts (" + alertViewModels.Count.ToString() + ")";

                    }));
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// When a new alert is received
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="IA"></param>
        void OnNewAlertReceived(object sender, welnoTiaAlert_Lite IA)
        {
             string MethodName = "OnNewAlertReceived";

            try
            {
                lock (alertViewModelsLock)
                {
                    // Runs on the component's dispatcher, because this event can be raised from
                    // whatever thread the manager uses, and component state and rendering must be
                    // touched there.
                    InvokeAsync(new Action(() =>
                    {
                        // Add does no duplicate check, so an alert raised twice shows up twice.
                        alertViewModels.Add(IA);
                        CaptionName = "Alerts (" + alertViewModels.Count.ToString() + ")";
                        // Needed because the event comes from outside Blazor's own event handling,
                        // which would otherwise not re-render the page.
                        StateHasChanged();
                    }));
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// When alerts are removed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="IAs"></param>
        void OnAlertsRemoved(object sender, List<welnoTiaAlert_Lite> IAs)
        {
             string MethodName = "OnAlertsRemoved";

            try
            {
                lock (alertViewModelsLock)
                {
                    InvokeAsync(new Action(() =>
                    {
                        // Remove finds items by welnoTiaAlert_Lite's equality. An item not in the
                        // list is skipped without error, and an empty list of removals only
                        // refreshes the caption.
                        foreach(welnoTiaAlert_Lite IA in IAs)
                            alertViewModels.Remove(IA);

                         // The count is read after all removals, so removing 2 of 5 alerts shows
                         // "Alerts (3)".
                         CaptionName = "Alerts (" + alertViewModels.Count.ToString() + ")";
                         StateHasChanged();
                    }));
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                    master.ClientLogger.LogError(ex, ClassName, MethodName, false);
                else
                    Console.WriteLine(ex.Message);
            }
        }


        #endregion

         #region Form Events

        /// <summary>
        /// Attaches the context menu handler to the grid elements that support it
        /// </summary>
        /// <param name="e"></param>
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            // Only element types that GridContextMenuHelper accepts get a handler; all other grid
            // elements are left unchanged.
            if (GridContextMenuHelper.IsContextMenuElement(e.ElementType))
            {
                // The callback captures this element's event args, so the menu container knows
                // which grid element was right-clicked, together with the mouse position from
                // mArgs.
                e.Attributes["oncontextmenu"] = EventCallback.Factory.Create<MouseEventArgs>(
                    this, async (mArgs) => { await ContextMenuContainer.Grid_ContextMenu(e, mArgs); });
            }
        }

        #endregion

        #endregion
    }
}
    #pragma warning restore 1591
