/*
 * Hand-built Blazor page at /AlertView that shows alerts arriving over SignalR next to a paged
 * History grid. BuildRenderTree draws a tab strip and a card, and the card's body renders the grid
 * for the active tab. At startup InitHub connects to the "alerthub" endpoint and registers a
 * handler for gzip-compressed alert messages. NewAlertMessage decompresses each message, parses it
 * as JSON and appends a view model to alertViewModels, the list the Live grid is bound to.
 * Clicking a row on either grid stores that row's id or images in fields of this component. Both
 * dispose methods stop and release the hub connection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DevExpress.Blazor;
using DevExpress.Data.Linq;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using welnoTia.Milestone.Federated.Shared.Models;
using welnoTia.AlertApi.Models;
using System.Reflection;
using System.Text;
using welnoTia.Milestone.Federated.Shared.Helpers;



namespace welnoTia.Alerts.ServerHub.Pages

{
    [Route("/AlertView")]
    public class AlertView : ComponentBase, IDisposable, IAsyncDisposable
    {


        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private IWebHostEnvironment Environment { get; set; }
        [Inject]
        NavigationManager Navigation { get; set; }
        /// <summary>
        /// The manager is used here only for its ClientLogger. Every catch block checks it for null
        /// and writes to the console when it is absent.
        /// </summary>
        [Inject]
        welnoTia.Alerts.Shared.Managers.MasterManager master { get; set; }

        private IJSObjectReference JsRef;
        /// <summary>
        /// Created in InitHub and null until then; IsConnected and both dispose methods check for
        /// null before using it.
        /// </summary>
        HubConnection hubConnection;
        /// <summary>
        /// Tab index bound two-way to DxTabs. RenderActiveTab switches on it: 0 shows the Live grid
        /// and 1 shows History.
        /// </summary>
        int ActiveTabIndex { get; set; }
        /// <summary>
        /// Backing list for the Live grid. It grows by one entry per decoded hub message and is
        /// only changed inside InvokeAsync, on the renderer's context.
        /// </summary>
        List<AlertViewModel> alertViewModels = new List<AlertViewModel>();
        /// <summary>
        /// Holds the image data URIs of the last clicked Live row; OnRowClick clears and refills
        /// it.
        /// </summary>
        List<string> alertImages = new List<string>();

        private int LiveCount;
        /// <summary>
        /// Data source handed to the History grid. Dispose releases it when it is set.
        /// </summary>
        EntityInstantFeedbackSource InstantFeedbackSource;
        /// <summary>
        /// Text of the first tab.
        /// </summary>
        string LiveTabName = "Live";
        /// <summary>
        /// Reference captured when the Live grid renders; null before its first render.
        /// </summary>
        IGrid? alertGrid { get; set; }
        /// <summary>
        /// Reference captured when the History grid renders; ShowColumnChooser calls through it.
        /// </summary>
        IGrid? HistoryGrid { get; set; }
        /// <summary>
        /// Set from the checked state of the "Show Images" toolbar item.
        /// </summary>
        bool showimages = true;

        /// <summary>
        /// Builds the markup in code: page title, tab strip, card, then the ClickedTab text. The
        /// sequence numbers are fixed per call site, so Blazor's diff can match each node across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            // Sets the document title through PageTitle's child content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "AlertView")));
            builder.CloseComponent();

            builder.OpenComponent<DxTabs>(4);
            builder.AddAttribute(5, "TabClick", EventCallback.Factory.Create<TabClickEventArgs>(this, OnTabClick));
            builder.AddAttribute(6, "SizeMode", SizeMode.Small);
            // The current index goes in and the callback below stores the user's choice. The
            // callback is created with this component as receiver, so the component re-renders
            // after it and RenderActiveTab then draws the newly chosen tab.
            builder.AddAttribute(7, "ActiveTabIndex", ActiveTabIndex);
            builder.AddAttribute(8, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => ActiveTabIndex = value));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<DxTab>(10);
                tabs.AddAttribute(11, "Text", LiveTabName);
                tabs.CloseComponent();
                tabs.OpenComponent<DxTab>(13);
                tabs.AddAttribute(14, "Text", "History");
                tabs.CloseComponent();
                tabs.OpenComponent<DxTab>(16);
                tabs.AddAttribute(17, "Text", "Statusses");
                tabs.CloseComponent();
            }));
            builder.CloseComponent();

            // A BlazorBootstrap card wraps whatever the active tab renders.
            builder.OpenComponent<BlazorBootstrap.Card>(19);
            builder.AddAttribute(20, "Class", "tabs-border-top-0 tabs-border-radius-top-0");
            builder.AddAttribute(21, "Style", "width:50rem");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<BlazorBootstrap.CardBody>(23);
                // Passed as a render fragment, so ActiveTabIndex is read when the card body
                // renders, not when the tree is built.
                card.AddAttribute(24, "ChildContent", (RenderFragment)RenderActiveTab);
                card.CloseComponent();
            }));
            builder.CloseComponent();

            // Shows the message OnTabClick last wrote, below the card.
            builder.AddContent(153, ClickedTab);
        }

        /// <summary>
        /// Picks the grid for the active tab. Any other index, for example 2 for the Statusses tab,
        /// leaves the card body empty.
        /// </summary>
        private void RenderActiveTab(RenderTreeBuilder builder)
        {
            switch (ActiveTabIndex)
            {
                case 0:
                    RenderLiveGrid(builder);
                    break;
                case 1:
                    RenderHistory(builder);
                    break;
            }
        }

        /// <summary>
        /// Live grid over the in-memory alertViewModels list, with one row per received alert.
        /// </summary>
        private void RenderLiveGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxGrid>(25);
            // The list instance itself is passed in. Alerts appended later show up on the next
            // render, which NewAlertMessage triggers with StateHasChanged.
            builder.AddAttribute(26, "Data", alertViewModels);
            builder.AddAttribute(27, "RowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClick));
            builder.AddAttribute(28, "SizeMode", SizeMode.Small);
            builder.AddAttribute(29, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DxGridDataColumn>(30);
                // Both id columns are hidden. OnRowClick reads FinalEventId back from the clicked
                // row to look up its images.
                columns.AddAttribute(31, "FieldName", "FinalEventIDInt");
                columns.AddAttribute(32, "Visible", false);
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(34);
                columns.AddAttribute(35, "FieldName", "FinalEventId");
                columns.AddAttribute(36, "Visible", false);
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(38);
                columns.AddAttribute(39, "FieldName", "ServerName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(41);
                columns.AddAttribute(42, "FieldName", "DeviceName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(44);
                columns.AddAttribute(45, "FieldName", "EventType");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(47);
                columns.AddAttribute(48, "FieldName", "AlertTimeUTC");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(50);
                columns.AddAttribute(51, "FieldName", "AppliedRule");
                columns.CloseComponent();
            }));
            // Captures the DxGrid instance into alertGrid each time this grid renders.
            builder.AddComponentReferenceCapture(52, value => alertGrid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a toolbar inside a Bootstrap card, then the server-backed History grid below it.
        /// </summary>
        private void RenderHistory(RenderTreeBuilder builder)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "card w-100");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "card-body");
            builder.OpenComponent<DxToolbar>(59);
            builder.AddAttribute(60, "SizeMode", SizeMode.Small);
            builder.AddAttribute(61, "Items", (RenderFragment)(items =>
            {
                items.OpenComponent<DxToolbarItem>(62);
                items.AddAttribute(63, "IconUrl", "/images/Refresh.png");
                items.AddAttribute(64, "Tooltip", "Refresh");
                // Refresh goes through RefreshHistoryHandler, which calls InitHistoryGridSource.
                items.AddAttribute(65, "Click", EventCallback.Factory.Create<ToolbarItemClickEventArgs>(this, RefreshHistoryHandler));
                items.CloseComponent();
                items.OpenComponent<DxToolbarItem>(67);
                items.AddAttribute(68, "IconUrl", "/images/ShowImages.png");
                // Giving the item a GroupName makes it a checkable item. ShowImagesHistory reads
                // its checked state from the click arguments.
                items.AddAttribute(69, "GroupName", "images");
                items.AddAttribute(70, "Tooltip", "Show Images");
                items.AddAttribute(71, "Click", EventCallback.Factory.Create<ToolbarItemClickEventArgs>(this, ShowImagesHistory));
                items.AddAttribute(72, "Alignment", ToolbarItemAlignment.Right);
                items.CloseComponent();
                items.OpenComponent<DxToolbarItem>(74);
                items.AddAttribute(75, "IconUrl", "/images/ColumnChooser.png");
                items.AddAttribute(76, "Tooltip", "Choose columns");
                // Opens the grid's column chooser at the pointer position; see ShowColumnChooser.
                items.AddAttribute(77, "Click", EventCallback.Factory.Create<ToolbarItemClickEventArgs>(this, ShowColumnChooser));
                items.AddAttribute(78, "Alignment", ToolbarItemAlignment.Right);
                items.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<DxGrid>(80);
            // Bound to InstantFeedbackSource instead of a list, so loading, paging, filtering and
            // grouping run through that source.
            builder.AddAttribute(81, "Data", InstantFeedbackSource);
            builder.AddAttribute(82, "RowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnHistoryRowClick));
            // Starts at 50 rows per page. The selector below offers the other sizes, and pagers
            // appear above and below the grid.
            builder.AddAttribute(83, "PageSize", 50);
            builder.AddAttribute(84, "PageSizeSelectorVisible", true);
            builder.AddAttribute(85, "PageSizeSelectorItems", new int[] { 10, 20, 50, 75, 100, 150 });
            builder.AddAttribute(86, "PagerPosition", GridPagerPosition.TopAndBottom);
            builder.AddAttribute(87, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
            builder.AddAttribute(88, "CssClass", "ch-480");
            builder.AddAttribute(89, "ShowFilterRow", true);
            builder.AddAttribute(90, "ShowGroupPanel", true);
            // Rows are keyed by FinalEventId. The hidden FinalEventIDInt column is the one
            // OnHistoryRowClick reads.
            builder.AddAttribute(91, "KeyFieldName", "FinalEventId");
            builder.AddAttribute(92, "VirtualScrollingEnabled", false);
            builder.AddAttribute(93, "TextWrapEnabled", false);
            builder.AddAttribute(94, "SizeMode", SizeMode.Small);
            builder.AddAttribute(95, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<DxGridDataColumn>(96);
                columns.AddAttribute(97, "FieldName", "FinalEventIDInt");
                columns.AddAttribute(98, "Visible", false);
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(100);
                columns.AddAttribute(101, "FieldName", "FinalEventId");
                columns.AddAttribute(102, "Visible", false);
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(104);
                columns.AddAttribute(105, "FieldName", "VideoProcessorName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(107);
                columns.AddAttribute(108, "FieldName", "DeviceName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(110);
                // Shown in the general "G" date/time format. The grid sorts descending on this
                // column first, so the newest events come first, and users cannot re-sort or group
                // by it.
                columns.AddAttribute(111, "FieldName", "EventStartedTime");
                columns.AddAttribute(112, "DisplayFormat", "G");
                columns.AddAttribute(113, "SortOrder", GridColumnSortOrder.Descending);
                columns.AddAttribute(114, "SortIndex", 0);
                columns.AddAttribute(115, "AllowSort", false);
                columns.AddAttribute(116, "AllowGroup", false);
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(118);
                columns.AddAttribute(119, "FieldName", "EventTypeName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(121);
                columns.AddAttribute(122, "FieldName", "EventCategoryName");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(124);
                columns.AddAttribute(125, "FieldName", "ProcessedCategory");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(127);
                columns.AddAttribute(128, "FieldName", "TimeZone");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(130);
                columns.AddAttribute(131, "FieldName", "AppliedRule");
                columns.CloseComponent();
                columns.OpenComponent<DxGridDataColumn>(133);
                columns.AddAttribute(134, "FieldName", "Thumbnail");
                columns.AddAttribute(135, "TextAlignment", GridTextAlignment.Center);
                // Cell template for the thumbnail column. A byte array longer than 10 bytes
                // becomes an inline PNG data URI. A null value or one of 10 bytes or fewer falls
                // through to the grey placeholder. For example, a 3-byte array gets the
                // placeholder and a 2 000-byte array gets an img tag with its base64 text.
                columns.AddAttribute(136, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(context => cell =>
                {
                    if (context.Value != null)
                    {
                        byte[] thumbnail = context.Value as byte[];
                        if (thumbnail.Length > 10)
                        {
                            string base64 = Convert.ToBase64String(thumbnail);
                            string src = string.Format("data:image/png;base64,{0}", base64);
                            cell.OpenElement(137, "img");
                            cell.AddAttribute(138, "src", src);
                            cell.CloseElement();
                            // Returning here skips the placeholder markup below.
                            return;
                        }
                    }
                    // Fallback image for rows with no usable thumbnail.
                    cell.AddMarkupContent(140, "<img src=\"/images/32x32-welnotia_grey.png\">");
                }));
                columns.CloseComponent();
            }));
            // Each group's header shows a count of its rows, counted over FinalEventIDInt.
            builder.AddAttribute(142, "GroupSummary", (RenderFragment)(summary =>
            {
                summary.OpenComponent<DxGridSummaryItem>(143);
                summary.AddAttribute(144, "SummaryType", GridSummaryItemType.Count);
                summary.AddAttribute(145, "FieldName", "FinalEventIDInt");
                summary.CloseComponent();
            }));
            // Total row count, drawn in the footer under the VideoProcessorName column.
            builder.AddAttribute(146, "TotalSummary", (RenderFragment)(summary =>
            {
                summary.OpenComponent<DxGridSummaryItem>(147);
                summary.AddAttribute(148, "SummaryType", GridSummaryItemType.Count);
                summary.AddAttribute(149, "FieldName", "FinalEventIDInt");
                summary.AddAttribute(150, "FooterColumnName", "VideoProcessorName");
                summary.CloseComponent();
            }));
            // Captures the History grid so ShowColumnChooser can call it.
            builder.AddComponentReferenceCapture(151, value => HistoryGrid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// InitHub is async void, so the call returns at its first await and the connection keeps
        /// starting in the background. Its errors are logged inside InitHub and never reach the
        /// catch here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {


                InitHub();
                InitHistoryGridSource();


            }

            catch (Exception ex)
            {

            }

        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                firstRender = false;
            }
            catch (Exception ex)
            {
            }

        }






        /// <summary>
        /// Builds and starts the hub connection, subscribes to alert pushes, then logs in as a web
        /// client once connected. Each step is logged through ClientLogger, and any exception is
        /// logged instead of being rethrown.
        /// </summary>
        private async void InitHub()
        {

            try
            {
                // Resolves "alerthub" against the app's base URI, so the hub path follows wherever
                // the app is hosted.
                var huburi = Navigation.ToAbsoluteUri("alerthub");
                master.ClientLogger.LogEvent(SolvaVex.Core.Constructs.LogPriority.Low, "Init hub Started", "Connecting to " + huburi.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                hubConnection = new HubConnectionBuilder()
                .WithUrl(huburi)
                .Build();
                // The handler is registered before StartAsync, so messages pushed right after the
                // connection opens are not missed. It runs on a SignalR thread, which is why
                // NewAlertMessage marshals its UI work through InvokeAsync.
                hubConnection.On<byte[]>("NewAlertMessage", (NewAlert_Compressed) =>
                {
                    NewAlertMessage(NewAlert_Compressed);
                });

                await hubConnection.StartAsync();
                master.ClientLogger.LogEvent(SolvaVex.Core.Constructs.LogPriority.Low, "hub connected to " + huburi?.ToString(), "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                // Login is sent only once the connection reports Connected. The login object names
                // the Web client group, and the next log entry records that this client was added
                // to it.
                if (hubConnection.State == HubConnectionState.Connected)
                {
                    await hubConnection.SendAsync("Login", new HubLoginObject() { HubClientGroup = HubClientGroup.Web });
                    master.ClientLogger.LogEvent(SolvaVex.Core.Constructs.LogPriority.Low, "Web Client Logged in and added to Group", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    // A start that completes without reaching Connected is logged with the state
                    // it reached.
                    master.ClientLogger.LogError("Connection State = " + hubConnection.State.ToString(), MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }


            }
            catch (Exception ex)
            {
                // Logs through the manager when it is available and falls back to the console
                // otherwise; every handler below repeats this pattern.
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }


        private void InitHistoryGridSource()
        {
        }
        /// <summary>
        /// Hub callback: decompresses the gzip payload, decodes it as UTF-8 JSON into a
        /// welnoTiaAlert, and appends one row to the Live grid on the renderer's context.
        /// </summary>
        private void NewAlertMessage(byte[] _NewAlert_Compressed)
        {
            try
            {
                // Logs the compressed size before any decoding.
                master.ClientLogger.LogEvent(SolvaVex.Core.Constructs.LogPriority.Low, "NewAlertMessage Received", "Length = " + _NewAlert_Compressed.Length.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                //Decompress the alert
                var alertbytes = Gzip_Helper.GZip_Decompress(_NewAlert_Compressed);

                // Skips a null result or one of 0 or 1 bytes, which cannot hold an alert.
                if (alertbytes != null && alertbytes.Length > 1)
                {

                    // The decompressed bytes are expected to hold UTF-8 JSON for a welnoTiaAlert.
                    string jstr = Encoding.UTF8.GetString(alertbytes, 0, alertbytes.Length);
                    if (!string.IsNullOrEmpty(jstr))
                    {
                        var alert = Newtonsoft.Json.JsonConvert.DeserializeObject<welnoTiaAlert>(jstr);
                        // Keeps only frames that carry base64 JPEG data and prefixes each with a
                        // JPEG data URI header. For example, 3 frames with one empty image give 2
                        // URIs. If AlertFrames is null the result is null, and the row then gets
                        // an empty list instead.
                        var images = alert.AlertFrames?.Where(f => !string.IsNullOrEmpty(f.AlertFrame?.JPGImageData_B64)).Select(f => "data:image/jpeg;base64," + f.AlertFrame.JPGImageData_B64).ToList();
                        // The list mutation and StateHasChanged must run on the component's
                        // dispatcher, not on the SignalR thread that called this method.
                        InvokeAsync(() =>
                        {
                            // The alert time is turned into text with the "G" format when the
                            // alert arrives, and the grid shows that string.
                            alertViewModels.Add(new AlertViewModel() { FinalEventId = alert.FinalEventID, ServerName = alert.ProcessingServerName, DeviceName = alert.CameraName, AlertTimeUTC = alert.AlertTimeUTC.ToString("G"), EventType = alert.TypeOfEvent?.EventTypeName, AppliedRule = alert.AppliedRule, AlertImages = images ?? new List<string>() });
                            StateHasChanged();
                        });
                    }
                }
            }

            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Toolbar Refresh handler; it calls InitHistoryGridSource and logs any exception.
        /// </summary>
        private void RefreshHistoryHandler(ToolbarItemClickEventArgs args)
        {
            try
            {
                InitHistoryGridSource();
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }
        /// <summary>
        /// Stores the toggle state and calls InitHistoryGridSource again.
        /// </summary>
        private void ShowImagesHistory(ToolbarItemClickEventArgs args)
        {
            try
            {
                // A null or false Checked value both set showimages to false.
                if (args.Info.Checked == true) { showimages = true; } else { showimages = false; }

                InitHistoryGridSource();
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }
        /// <summary>
        /// Opens the History grid's column chooser at the screen coordinates of the click,
        /// converted from double to int for the dialog position.
        /// </summary>
        private void ShowColumnChooser(ToolbarItemClickEventArgs args)
        {
            try
            {
                var displayOptions = new DevExpress.Blazor.DialogDisplayOptions(new System.Drawing.Point(Convert.ToInt32(args.MouseEventArgs.ScreenX), Convert.ToInt32(args.MouseEventArgs.ScreenY)));
                HistoryGrid.ShowColumnChooser(displayOptions);
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }
        public void ShowDetails(int employeeId)
        {

        }

        /// <summary>
        /// Returns true only when a connection exists and reports Connected. A null connection
        /// returns false through the null-conditional check.
        /// </summary>
        public bool IsConnected()
        {
            try
            {

                if (hubConnection?.State == HubConnectionState.Connected)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Stops the hub connection and then disposes it, awaiting each step; failures are logged.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (hubConnection is not null)
                {
                    await hubConnection.StopAsync();
                    await hubConnection.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }
        /// <summary>
        /// Besides the hub connection, this also releases InstantFeedbackSource, which DisposeAsync
        /// leaves alone. The stop and dispose calls are started without being awaited.
        /// </summary>
        public void Dispose()
        {
            try
            {

                if (InstantFeedbackSource != null) { InstantFeedbackSource?.Dispose(); }
                if (hubConnection is not null)
                {
                    hubConnection?.StopAsync();
                    hubConnection?.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }
        /// <summary>
        /// Status text rendered below the card by BuildRenderTree.
        /// </summary>
        public string ClickedTab { get; set; } = "";

        /// <summary>
        /// Records which tab was clicked; for example, a click with TabIndex 1 sets "Tab '1' has
        /// been clicked".
        /// </summary>
        void OnTabClick(TabClickEventArgs e)
        {
            try
            {
                ClickedTab = $"Tab '{e.TabIndex}' has been clicked";
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Looks up the clicked Live row's alert by its Guid and copies its image URIs into
        /// alertImages. A value that is null, fails to parse, equals Guid.Empty or matches no view
        /// model leaves alertImages unchanged. Find returns the first match if ids repeat.
        /// </summary>
        void OnRowClick(GridRowClickEventArgs e)
        {


            try
            {
                object item = e.Grid.GetRowValue(e.VisibleIndex, "FinalEventId");
                if (item != null)
                {
                    Guid id = Guid.Empty;
                    if (Guid.TryParse(item.ToString(), out id))
                    {
                        if (id != Guid.Empty)
                        {
                            var alertview = alertViewModels?.Find(x => x.FinalEventId == id);
                            if (alertview != null)
                            {
                                // Clears before copying, so alertImages holds only the images of
                                // the alert clicked last.
                                alertImages.Clear();
                                foreach (var s in alertview.AlertImages)
                                {
                                    alertImages.Add(s);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Numeric event id of the History row clicked last; 0 until a valid row is clicked.
        /// </summary>
        long _finalEventId = 0;
        /// <summary>
        /// Reads FinalEventIDInt from the clicked History row. For example, "42" parses to 42,
        /// which is stored before PopupVisible is set to true. A null value, text that fails to
        /// parse, or 0 changes nothing.
        /// </summary>
        private void OnHistoryRowClick(GridRowClickEventArgs e)
        {
            try
            {
                object item = e.Grid.GetRowValue(e.VisibleIndex, "FinalEventIDInt");
                if (item != null)
                {
                    Int64 id = 0;
                    if (Int64.TryParse(item.ToString(), out id))
                    {
                        if (id != 0)
                        {
                            _finalEventId = id;
                            PopupVisible = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (master != null)
                {
                    master.ClientLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                }
                else
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        void PopupShowing(PopupShowingEventArgs args)
        {

        }
        void PopupShown(PopupShownEventArgs args)
        {

        }
        /// <summary>
        /// Set to true by OnHistoryRowClick after a valid History row is clicked.
        /// </summary>
        bool PopupVisible;

        void SplitterDrag(Microsoft.AspNetCore.Components.Web.DragEventArgs args)
        {
            if (args.Button == 0)
            {
            }
        }
        void SplitterDragV(Microsoft.AspNetCore.Components.Web.DragEventArgs args)
        {
            if (args.Button == 0)
            {
            }
        }


    }
}
