// Stand-in for Windows Installer's msiexec: installs a package's files with msitools and records the product as installed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace MsiExec
{
    /// <summary>
    /// Handles "/i package" and "/x package" with "/l*v log" (UI and restart switches are accepted and
    /// ignored). Files go under $MSIEXEC_ROOT (default ~/.local/share/msiexec) and the product is
    /// recorded where Windows Installer records it: HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ProductCode}.
    /// </summary>
    static class Program
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const int Success = 0, InvalidCommandLine = 1639, BadPackage = 1619, FatalError = 1603, UnknownProduct = 1605;

        static readonly List<string> log = new List<string>();

        static int Main(string[] args)
        {
            string mode = null, package = null, logPath = null;
            // Only /i and /x are recognized, so any other action switch (such as /a or /f) ends
            // with 1639 here, where Windows Installer would carry it out. Every /l variant
            // produces the same log, and the file is written only once the run is over, whereas
            // Windows Installer honours the logging flags and writes its log while it works.
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i].ToLowerInvariant();
                if ((a == "/i" || a == "/x") && i + 1 < args.Length)
                {
                    mode = a;
                    package = args[++i];
                }
                else if (a.StartsWith("/l") && i + 1 < args.Length)
                    logPath = args[++i];
            }
            Log("=== Verbose logging started: " + DateTime.Now + "  Command line: msiexec " + string.Join(" ", args) + " ===");
            int code = mode == null ? InvalidCommandLine : mode == "/i" ? Install(package) : Uninstall(package);
            Log("MSI (s): Windows Installer " + (mode == "/x" ? "removal" : "installation") + " ended. Exit code: " + code);
            Log("=== Verbose logging stopped: " + DateTime.Now + " ===");
            if (logPath != null)
                File.WriteAllLines(logPath, log);
            return code;
        }

        static int Install(string package)
        {
            var props = ReadProperties(package);
            if (props == null || !props.TryGetValue("ProductCode", out string productCode))
            {
                Log("MSI (c): Note: 1: 2203 2: " + package + " 3: This installation package could not be opened.");
                return BadPackage;
            }
            props.TryGetValue("ProductName", out string name);
            props.TryGetValue("ProductVersion", out string version);
            Log("MSI (s): Product: " + name + ", version " + version + ", code " + productCode);

            // Every package is extracted into this one root, whatever folders the package defines,
            // and no custom actions run, unlike Windows Installer, which places files in the
            // package's own target folders.
            string target = InstallRoot();
            Log("Action start: InstallFiles. Target: " + target);
            var run = Run("msiextract", "-C \"" + target + "\" \"" + package + "\"");
            if (run.Item1 != 0)
            {
                Log("MSI (s): Product: " + name + " -- Installation failed.");
                return FatalError;
            }
            foreach (var file in run.Item2.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                Log("MSI (s): File installed: " + Path.Combine(target, file.Trim()));
            Log("Action ended: InstallFiles. Return value 1.");

            Log("Action start: RegisterProduct.");
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey + productCode))
            {
                key.SetValue("DisplayName", name ?? "");
                key.SetValue("DisplayVersion", version ?? "");
                key.SetValue("InstallLocation", target);
                key.SetValue("LocalPackage", Path.GetFullPath(package));
                key.SetValue("InstallDate", DateTime.Now.ToString("yyyyMMdd"));
            }
            Log("Action ended: RegisterProduct. Return value 1.");
            Log("MSI (s): Product: " + name + " -- Installation completed successfully.");
            return Success;
        }

        static int Uninstall(string package)
        {
            var props = ReadProperties(package);
            string productCode = props != null && props.TryGetValue("ProductCode", out string c) ? c : package;
            using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey + productCode))
            {
                if (key == null)
                {
                    Log("MSI (s): This action is only valid for products that are currently installed.");
                    return UnknownProduct;
                }
            }
            // Only the registry record is removed; the files that Install extracted are left where
            // they are, unlike Windows Installer, which removes a product's files when it
            // uninstalls it.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + productCode);
            Log("MSI (s): Product: " + productCode + " -- Removal completed successfully.");
            return Success;
        }

        static string InstallRoot()
        {
            string root = Environment.GetEnvironmentVariable("MSIEXEC_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "msiexec");
            Directory.CreateDirectory(root);
            return root;
        }

        static Dictionary<string, string> ReadProperties(string package)
        {
            if (package == null || !File.Exists(package))
                return null;
            var run = Run("msiinfo", "export \"" + package + "\" Property");
            if (run.Item1 != 0)
                return null;
            var props = new Dictionary<string, string>();
            foreach (var line in run.Item2.Split('\n'))
            {
                var parts = line.TrimEnd('\r').Split(new[] { '\t' }, 2);
                if (parts.Length == 2)
                    props[parts[0]] = parts[1];
            }
            return props;
        }

        static Tuple<int, string> Run(string file, string arguments)
        {
            var psi = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (var proc = Process.Start(psi))
                {
                    string output = proc.StandardOutput.ReadToEnd();
                    string error = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();
                    if (error.Length > 0)
                        Log(file + ": " + error.Trim());
                    return Tuple.Create(proc.ExitCode, output);
                }
            }
            catch (Exception ex)
            {
                Log(file + " could not be run: " + ex.Message);
                return Tuple.Create(-1, "");
            }
        }

        static void Log(string line)
        {
            log.Add(line);
        }
    }
}
