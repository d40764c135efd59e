/*
 * Shows connected hub clients in two DevExpress grids, each inside a Bootstrap card with its own
 * right-click menu container: Milestone servers (the Windows-service group) above and processing
 * servers below. On initialization the page calls Initialise on the hub client manager with the
 * app's base URI when it reports IsInit false. It then splits the logged-in clients from the
 * config manager into two BindingLists by client group and subscribes to status events. Each
 * status event is applied on the component's dispatcher under a lock: a row with the same server
 * id is updated in place, otherwise the item is appended, and then a re-render is queued. Dispose
 * removes the subscription, and Grid_CustomizeElement sends each right-click to the container that
 * belongs to the clicked grid.
 */
using BlazorBootstrap;
using DevExpress.Blazor;
using DevExpress.Data.Filtering;
using welnoTia.Alerts.ServerHub.Helpers;
using welnoTia.Alerts.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;


namespace welnoTia.Alerts.ServerHub.Pages
{
    [Route("/Servers")]
    public class Servers : ComponentBase, IDisposable
    {
        /// <summary>
        /// Grid instances are captured by the reference captures in BuildRenderTree: psServerGrid
        /// is the processing grid and winserverGrid is the Milestone grid. Each stays null until
        /// its grid has rendered once.
        /// </summary>
        private IGrid? psServerGrid { get; set; }
        private IGrid? winserverGrid { get; set; }
        /// <summary>
        /// ContextMenuContainer serves the processing grid and MsContextMenuContainer serves the
        /// Milestone grid. Both are captured during rendering and used by Grid_CustomizeElement.
        /// </summary>
        private welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer ContextMenuContainer { get; set; }
        private welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer MsContextMenuContainer { get; set; }
        [Inject] private IJSRuntime JS { get; set; } = null!;
        [Inject] private IWebHostEnvironment Environment { get; set; } = null!;
        [Inject]
        NavigationManager Navigation { set; get; } = default!;
        [Inject]
        private MasterManager master { get; set; } = null!;


        private IJSObjectReference? JsRef;
        /// <summary>
        /// Only OnStatusReceived takes this lock, around every lookup and change it makes to
        /// PsObjects and MsObjects.
        /// </summary>
        private object hubLoginObjectsLock = new object();
        /// <summary>
        /// Passed to ClientLogger.LogError together with the method name, so logged errors show
        /// which page and method failed.
        /// </summary>
        string ClassName = "ServersView";

        /// <summary>
        /// Row sources for the two grids. PsObjects holds ProcessingServer clients and MsObjects
        /// holds WindowsService clients. Both are filled at initialization and then changed in
        /// place by status events, so each grid keeps reading the same list object.
        /// </summary>
        private BindingList<HubLoginObject> PsObjects = new BindingList<HubLoginObject>();
        private BindingList<HubLoginObject> MsObjects = new BindingList<HubLoginObject>();

        /// <summary>
        /// Runs once when the page is created. Any exception along the way is logged through
        /// ClientLogger, or written to the console when no manager was injected, so the page still
        /// renders with whatever rows were loaded before the failure.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var methodN = "OnInitializedAsync";
            try
            {
                // Initialise runs only when the manager reports IsInit false, so later visits to
                // this page skip it. It is given the base URI of the running app.
                if (master == null || master.HubClientManager.IsInit == false)
                {
                    master.HubClientManager.Initialise(this.Navigation.BaseUri);

                }

                // Clients of any group other than ProcessingServer or WindowsService match neither
                // branch below and are not shown.
                var RequestedObjects = master.ConfigManager.GetLoggedInClients();

                foreach (var client in RequestedObjects)
                {
                    if (client.HubClientGroup == HubClientGroup.ProcessingServer)
                    {
                        PsObjects.Add(client);
                    }
                    else if (client.HubClientGroup == HubClientGroup.WindowsService)
                    {
                        MsObjects.Add(client);
                    }
                }

                // From this point status events update the grids, until Dispose removes the
                // handler.
                master.ConfigManager.OnStatusReceived += OnStatusReceived;
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, ClassName, methodN);
                }
                else Console.WriteLine(ex.Message);

            }

        }


        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            var methodN = "OnAfterRenderAsync";
            try
            {
                firstRender = false;
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, ClassName, methodN);
                }
                else Console.WriteLine(ex.Message);

            }
        }


        /// <summary>
        /// The grid calls this for each element it renders. Only elements that
        /// GridContextMenuHelper accepts as context-menu targets get an oncontextmenu handler. The
        /// browser's own menu is suppressed separately by the preventDefault attribute on each
        /// grid.
        /// </summary>
        private void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            if (GridContextMenuHelper.IsContextMenuElement(e.ElementType))
            {
                // Each grid has its own container: a right-click on the milestone grid goes to
                // MsContextMenuContainer, one on the processing grid to ContextMenuContainer.
                e.Attributes["oncontextmenu"] = EventCallback.Factory.Create<MouseEventArgs>(this, async (MouseEventArgs mArgs) =>
                {

                    // The choice is made when the click happens, by reference comparison of the
                    // clicking grid with the captured winserverGrid. Any grid that is not
                    // winserverGrid goes to ContextMenuContainer.
                    await (e.Grid == winserverGrid ? MsContextMenuContainer : ContextMenuContainer).Grid_ContextMenu(e, mArgs);

                });
            }
        }



        /// <summary>
        /// Merges one status item into the matching list. For example, a WindowsService item with
        /// MSServerId 7 and status Offline, arriving while MsObjects holds a row with MSServerId 7
        /// and status Auth, sets that row to Online and copies the item's LastMilestoneSentTime and
        /// LastPingReceived. With no row for id 7, the item itself is appended, keeping its Offline
        /// status. Items of other groups change nothing.
        /// </summary>
        void OnStatusReceived(object? sender, HubLoginObject itm)
        {
            string methodN = "OnNewLoginReceived";
            try
            {
                // The update runs on the component's dispatcher, the same context that renders the
                // grids. The lock also keeps two queued updates from interleaving.
                InvokeAsync(() =>
                {
                    lock (hubLoginObjectsLock)
                    {
                        if (itm.HubClientGroup == HubClientGroup.WindowsService)
                        {
                            // Milestone servers match on MSServerId, so each server keeps one
                            // row; an unseen id is appended as a new row.
                            var msClientOnList = MsObjects.Where(x => x.HubClientGroup == HubClientGroup.WindowsService && x.MSServerId == itm.MSServerId).FirstOrDefault();
                            // A matching row is changed field by field rather than replaced, so
                            // the grid keeps the same row object. A status other than Online, Auth
                            // or Offline leaves the row's status as it was, but the timestamps
                            // below are still copied.
                            if (msClientOnList != null)
                            {
                                if (itm.ClientStatus == ClientStatus.Online || itm.ClientStatus == ClientStatus.Auth)
                                {
                                    msClientOnList.ClientStatus = itm.ClientStatus;
                                }
                                else if (itm.ClientStatus == ClientStatus.Offline)
                                {
                                    msClientOnList.ClientStatus = ClientStatus.Online; //to trigger the loss of comms to say its still here just no ping for 120 secs
                                }
                                msClientOnList.LastMilestoneSentTime = itm.LastMilestoneSentTime;
                                msClientOnList.LastPingReceived = itm.LastPingReceived;
                            }
                            else MsObjects.Add(itm);

                        }
                        else if (itm.HubClientGroup == HubClientGroup.ProcessingServer)
                        {
                            // Processing servers are matched on PSServerId in the same way. For
                            // example, a second item for PSServerId 3 updates the existing row,
                            // and a first one for PSServerId 4 is added as a new row.
                            var psClientOnList = PsObjects.Where(x => x.HubClientGroup == HubClientGroup.ProcessingServer && x.PSServerId == itm.PSServerId).FirstOrDefault();
                            if (psClientOnList != null)
                            {
                                if (itm.ClientStatus == ClientStatus.Online || itm.ClientStatus == ClientStatus.Auth)
                                {
                                    psClientOnList.ClientStatus = itm.ClientStatus;
                                }
                                else if (itm.ClientStatus == ClientStatus.Offline)
                                {
                                    psClientOnList.ClientStatus = ClientStatus.Online; //to trigger the loss of comms to say its still here just no ping for 120 secs
                                }
                                // Processing rows take LastAlertReceived where Milestone rows take
                                // LastMilestoneSentTime. Each grid shows the one timestamp that
                                // belongs to its kind of server.
                                psClientOnList.LastAlertReceived = itm.LastAlertReceived;
                                psClientOnList.LastPingReceived = itm.LastPingReceived;
                            }
                            else PsObjects.Add(itm);
                        }

                    }
                });
                // Queued after the update, so the re-render sees the changed rows. A re-render is
                // needed because a change to a field of an existing row does not by itself make
                // the component render again.
                InvokeAsync(StateHasChanged);

            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, ClassName, methodN);
                }
                else Console.WriteLine(ex.Message);

            }
        }


        /// <summary>
        /// The manager outlives the page: its handler is removed when the page closes.
        /// </summary>
        public void Dispose()
        {
            // Blazor calls Dispose on the component because the class implements IDisposable.
            // Removing the handler here stops the manager from calling into a page that is gone.
            master.ConfigManager.OnStatusReceived -= OnStatusReceived;
        }

        /// <summary>
        /// Bound as the RowClick handler of both grids.
        /// </summary>
        private void OnRowClick(GridRowClickEventArgs e)
        {
            string methodN = "OnRowClick";

        }

        /// <summary>
        /// Renders two cards, each holding a DxGrid followed by its GridContextMenuContainer. The
        /// first grid binds MsObjects and the second binds PsObjects. Every frame has a fixed
        /// sequence number, which Blazor's diff uses to match frames between renders, so an added
        /// or moved frame needs its own unique constant.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h5>Milestone Servers</h5>\r\n");

            __builder.OpenComponent<BlazorBootstrap.Card>(1);
            __builder.AddAttribute(2, "Class", "tabs-border-top-0 tabs-border-radius-top-0");
            __builder.AddAttribute(3, "Style", "width:100%");
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<BlazorBootstrap.CardBody>(5);
                __builder2.AddAttribute(6, "Style", "width:100%");
                __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxGrid>(8);
                    // The grid reads MsObjects on each render, so in-place changes made by
                    // OnStatusReceived show after the queued StateHasChanged.
                    __builder3.AddAttribute(9, "Data", MsObjects);
                    __builder3.AddAttribute(10, "RowClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.GridRowClickEventArgs>(this, OnRowClick));
                    __builder3.AddAttribute(11, "SizeMode", DevExpress.Blazor.SizeMode.Small);
                    // Up to 50 rows per page, with pagers above and below the rows. The page size
                    // selector is hidden, so users cannot pick from the listed sizes.
                    __builder3.AddAttribute(12, "PageSize", 50);
                    __builder3.AddAttribute(13, "PageSizeSelectorVisible", false);
                    __builder3.AddAttribute(14, "PageSizeSelectorItems", new[] { 10, 20, 50, 75, 100, 150 });
                    __builder3.AddAttribute(15, "PagerPosition", DevExpress.Blazor.GridPagerPosition.TopAndBottom);
                    __builder3.AddAttribute(16, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(Grid_CustomizeElement));
                    // Stops the browser's own context menu over the grid, so the menu opened
                    // through Grid_CustomizeElement is the only one shown.
                    __builder3.AddEventPreventDefaultAttribute(17, "oncontextmenu", true);
                    __builder3.AddAttribute(18, "FilterMenuButtonDisplayMode", DevExpress.Blazor.GridFilterMenuButtonDisplayMode.Always);
                    __builder3.AddAttribute(19, "CssClass", "ch-480");
                    __builder3.AddAttribute(20, "ShowFilterRow", false);
                    __builder3.AddAttribute(21, "ShowGroupPanel", false);
                    __builder3.AddAttribute(22, "KeyFieldName", "LastPingReceived");
                    __builder3.AddAttribute(23, "VirtualScrollingEnabled", false);
                    __builder3.AddAttribute(24, "TextWrapEnabled", true);
                    // The Milestone grid shows four columns: client group, status, last ping and
                    // last Milestone trigger time.
                    __builder3.AddAttribute(25, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(26);
                        __builder4.AddAttribute(27, "FieldName", "HubClientGroup");
                        __builder4.AddAttribute(28, "Caption", "Client Group");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(29, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(30);
                        __builder4.AddAttribute(31, "FieldName", "ClientStatus");
                        __builder4.AddAttribute(32, "Caption", "Status");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(33, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(34);
                        __builder4.AddAttribute(35, "FieldName", "LastPingReceived");
                        __builder4.AddAttribute(36, "Caption", "Last Ping");
                        // "G" is the .NET general date/time pattern, which shows the short date
                        // followed by the long time.
                        __builder4.AddAttribute(37, "DisplayFormat", "G");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(38, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(39);
                        __builder4.AddAttribute(40, "FieldName", "LastMilestoneSentTime");
                        __builder4.AddAttribute(41, "Caption", "Last Milstone Trigger");
                        __builder4.AddAttribute(42, "DisplayFormat", "G");
                        __builder4.CloseComponent();
                    }
                    ));
                    // The count per group is used when rows are grouped. The total summary below
                    // shows the row count under the Client Group column.
                    __builder3.AddAttribute(43, "GroupSummary", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridSummaryItem>(44);
                        __builder4.AddAttribute(45, "SummaryType", DevExpress.Blazor.GridSummaryItemType.Count);
                        __builder4.AddAttribute(46, "FieldName", "HubClientGroup");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.AddAttribute(47, "TotalSummary", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridSummaryItem>(48);
                        __builder4.AddAttribute(49, "SummaryType", DevExpress.Blazor.GridSummaryItemType.Count);
                        __builder4.AddAttribute(50, "FieldName", "HubClientGroup");
                        __builder4.AddAttribute(51, "FooterColumnName", "HubClientGroup");
                        __builder4.CloseComponent();
                    }
                    ));
                    // Stores this grid instance, which Grid_CustomizeElement compares against the
                    // grid that raised a right-click.
                    __builder3.AddComponentReferenceCapture(52, (__value) => {
                        winserverGrid = (DevExpress.Blazor.DxGrid)__value;
                    }
                    );
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(53, "\r\n\r\n        ");
                    __builder3.OpenComponent<welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer>(54);
                    // This passes the reference captured by an earlier render. Because component
                    // references are set only after a component has rendered, the first render
                    // passes null, and later renders pass the captured grid.
                    __builder3.AddAttribute(55, "Grid", winserverGrid);
                    // Stores the Milestone grid's menu container, which Grid_CustomizeElement
                    // calls for right-clicks on winserverGrid.
                    __builder3.AddComponentReferenceCapture(56, (__value) => {
                        MsContextMenuContainer = (welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer)__value;
                    }
                    );
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            // The line breaks separate the Milestone card from the processing servers heading.
            __builder.AddMarkupContent(57, "\r\n\r\n\r\n<br>\r\n<br>\r\n<br>\r\n");

            __builder.AddMarkupContent(58, "<h5>Processing Servers</h5>\r\n");

            __builder.OpenComponent<BlazorBootstrap.Card>(59);
            __builder.AddAttribute(60, "Class", "tabs-border-top-0 tabs-border-radius-top-0");
            __builder.AddAttribute(61, "Style", "width:100%");
            __builder.AddAttribute(62, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<BlazorBootstrap.CardBody>(63);
                __builder2.AddAttribute(64, "Style", "width:100%");
                __builder2.AddAttribute(65, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxGrid>(66);
                    // Binds PsObjects, the list of ProcessingServer clients, which
                    // OnStatusReceived changes in place.
                    __builder3.AddAttribute(67, "Data", PsObjects);
                    __builder3.AddAttribute(68, "RowClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DevExpress.Blazor.GridRowClickEventArgs>(this, OnRowClick));
                    __builder3.AddAttribute(69, "SizeMode", DevExpress.Blazor.SizeMode.Small);
                    __builder3.AddAttribute(70, "PageSize", 50);
                    __builder3.AddAttribute(71, "PageSizeSelectorVisible", false);
                    __builder3.AddAttribute(72, "PageSizeSelectorItems", new[] { 10, 20, 50, 75, 100, 150 });
                    __builder3.AddAttribute(73, "PagerPosition", DevExpress.Blazor.GridPagerPosition.TopAndBottom);
                    // Shares Grid_CustomizeElement with the Milestone grid. Its handler then picks
                    // ContextMenuContainer, because this grid is not winserverGrid.
                    __builder3.AddAttribute(74, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(Grid_CustomizeElement));
                    __builder3.AddEventPreventDefaultAttribute(75, "oncontextmenu", true);
                    __builder3.AddAttribute(76, "FilterMenuButtonDisplayMode", DevExpress.Blazor.GridFilterMenuButtonDisplayMode.Always);
                    __builder3.AddAttribute(77, "CssClass", "ch-480");
                    __builder3.AddAttribute(78, "ShowFilterRow", false);
                    // Unlike the Milestone grid, this grid shows the group panel, so users can
                    // group rows by a column. The GroupSummary then counts rows in each group.
                    __builder3.AddAttribute(79, "ShowGroupPanel", true);
                    __builder3.AddAttribute(80, "KeyFieldName", "FinalEventID");
                    __builder3.AddAttribute(81, "VirtualScrollingEnabled", false);
                    __builder3.AddAttribute(82, "TextWrapEnabled", true);
                    __builder3.AddAttribute(83, "Columns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(84);
                        // The two server id columns are defined but hidden: Visible is false, so
                        // they are not displayed.
                        __builder4.AddAttribute(85, "FieldName", "PSServerId");
                        __builder4.AddAttribute(86, "Visible", false);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(87, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(88);
                        __builder4.AddAttribute(89, "FieldName", "MSServerId");
                        __builder4.AddAttribute(90, "Visible", false);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(91, "\r\n\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(92);
                        __builder4.AddAttribute(93, "FieldName", "HubClientGroup");
                        __builder4.AddAttribute(94, "Caption", "Client Group");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(95, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(96);
                        __builder4.AddAttribute(97, "FieldName", "ClientStatus");
                        __builder4.AddAttribute(98, "Caption", "Status");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(99, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(100);
                        __builder4.AddAttribute(101, "FieldName", "MSServerName");
                        __builder4.AddAttribute(102, "Caption", "MS Server");
                        __builder4.CloseComponent();
                        // Columns show each row's group, status, Milestone server name and
                        // processing server name, followed by the last ping and last alert times
                        // in the general date/time format.
                        __builder4.AddMarkupContent(103, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(104);
                        __builder4.AddAttribute(105, "FieldName", "PSServerName");
                        __builder4.AddAttribute(106, "Caption", "PS");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(107, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(108);
                        __builder4.AddAttribute(109, "FieldName", "LastPingReceived");
                        __builder4.AddAttribute(110, "Caption", "Last Ping");
                        __builder4.AddAttribute(111, "DisplayFormat", "G");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(112, "\r\n                ");
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridDataColumn>(113);
                        __builder4.AddAttribute(114, "FieldName", "LastAlertReceived");
                        __builder4.AddAttribute(115, "Caption", "Last Alert");
                        __builder4.AddAttribute(116, "DisplayFormat", "G");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.AddAttribute(117, "GroupSummary", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridSummaryItem>(118);
                        __builder4.AddAttribute(119, "SummaryType", DevExpress.Blazor.GridSummaryItemType.Count);
                        __builder4.AddAttribute(120, "FieldName", "HubClientGroup");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.AddAttribute(121, "TotalSummary", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DevExpress.Blazor.DxGridSummaryItem>(122);
                        __builder4.AddAttribute(123, "SummaryType", DevExpress.Blazor.GridSummaryItemType.Count);
                        __builder4.AddAttribute(124, "FieldName", "HubClientGroup");
                        __builder4.AddAttribute(125, "FooterColumnName", "HubClientGroup");
                        __builder4.CloseComponent();
                    }
                    ));
                    // Stores the processing grid instance, which is passed to its menu container
                    // on the next render.
                    __builder3.AddComponentReferenceCapture(126, (__value) => {
                        psServerGrid = (DevExpress.Blazor.DxGrid)__value;
                    }
                    );
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(127, "\r\n\r\n        ");
                    __builder3.OpenComponent<welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer>(128);
                    // Like the Milestone container, this receives null on the first render and the
                    // captured processing grid after that.
                    __builder3.AddAttribute(129, "Grid", psServerGrid);
                    __builder3.AddComponentReferenceCapture(130, (__value) => {
                        ContextMenuContainer = (welnoTia.Alerts.ServerHub.Components.GridContextMenuContainer)__value;
                    }
                    );
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
    }




}
