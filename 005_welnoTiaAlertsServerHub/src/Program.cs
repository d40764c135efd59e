using welnoTia.Alerts.ServerHub.Hubs;
using welnoTia.Alerts.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Alerts.ServerHub
{
    /// <summary>
    /// Starts the alerts web hub: the Blazor pages, the alert hub at /alerthub and the static files,
    /// listening on the address in Defaults.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Run from the build output, where wwwroot is copied: the loggers' Windows path (Defaults.LogFolder)
            // becomes a folder named with backslashes in the working folder, which must not be the project's.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            CreateApp(args).Run();
        }

        public static WebApplication CreateApp(string[] args)
        {
            // The pages and the static web assets are found under this program's name, whoever hosts it.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ApplicationName = typeof(Program).Assembly.GetName().Name });
            builder.WebHost.UseUrls(Defaults.ServerHubAddress);
            // Serves the framework's blazor.server.js from the build output in any environment.
            builder.WebHost.UseStaticWebAssets();

            builder.Services.AddRazorPages();
            builder.Services.AddServerSideBlazor();
            // Alerts carry their images: allow messages beyond SignalR's 32 KB default.
            builder.Services.AddSignalR(o => o.MaximumReceiveMessageSize = 16 * 1024 * 1024);
            // One MasterManager for the hub and every page.
            builder.Services.AddSingleton<MasterManager>();

            var app = builder.Build();
            if (!app.Environment.IsDevelopment())
            {
                app.UseExceptionHandler("/Error");
            }
            app.UseStaticFiles();
            app.UseRouting();

            app.MapHub<LiveAlertHub>("/alerthub");
            app.MapBlazorHub();
            app.MapFallbackToPage("/_Host");
            return app;
        }
    }
}
