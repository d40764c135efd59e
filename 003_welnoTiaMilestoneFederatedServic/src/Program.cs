/*
 * Starts file logging and then either hands the service to the Windows service control manager or,
 * when a debug switch is given, runs it in the console. Console mode calls StartService directly
 * and blocks until input arrives. Ctrl+C routes to ConsoleHandler, which stops the service.
 */
using SolvaVex.Core;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;

namespace welnoTia.Milestone.Federated.Service
{
    static class Program
    {
        static welnoTiaMilestoneFederationService _service = null;
        static ManualResetEvent _stopEvent = null;

        static bool Console_Mode = false;
        static string LogFolder = "C:\\ProgramData\\SolvaVex\\Federation";
        static void Main(string[] args)
        {
            Log.StartLog(LogPriority.INFO, LogFolder, "Service", 
                false, 30);

            if (IsDebug(args))
            {
                Console_Mode = true;
                Console.WriteLine("Starting....");
                RunConsole();
                Log.WriteToConsole(false, "Run (Stand Alone Mode) - Ended", ConsoleColor.Magenta);
                Log.WriteToConsole(false, ". . .", ConsoleColor.White);
                return;
            }

            RunService();
        }
        static bool IsDebug(string[] args)
        {
            // Matches "-x", "/X", "-debug" or "/DEBUG". It does not match "--debug" or "-debugx",
            // because the pattern is anchored and allows one leading character.
            Regex isConsole = new Regex("^[-/](x|debug)$", RegexOptions.IgnoreCase);
            foreach (String arg in args)
            {
                if (isConsole.IsMatch(arg))
                {
                    return true;
                }
            }
            return false;
        }
        static void SetCurrentDirectory()
        {
            // Services started by the control manager begin in the system folder, so the working
            // directory is reset to the executable's folder to resolve relative paths from there.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        static void RunService()
        {
            SetCurrentDirectory();

            _service = new welnoTiaMilestoneFederationService();

            ServiceBase.Run(new ServiceBase[] { _service });

        }
        static void RunConsole()
        {

            Log.WriteToConsole(false, "Run (Stand Alone Mode) - Started", ConsoleColor.Green);

            _service = new welnoTiaMilestoneFederationService();
            Console.CancelKeyPress += new ConsoleCancelEventHandler(ConsoleHandler);

            _stopEvent = new ManualResetEvent(false);

            _service.StartService();

            // Pressing Enter ends RunConsole without calling StopService. Only Ctrl+C goes through
            // ConsoleHandler.
            Console.ReadLine();
        }
        /// <summary>
        /// Nulling _service makes a second Ctrl+C do nothing. Since args.Cancel is left false, the
        /// process terminates after the handler returns.
        /// </summary>
        static void ConsoleHandler(object sender, ConsoleCancelEventArgs args)
        {
            if (_service != null)
            {
                _service.StopService();
                _service = null;
                if (_stopEvent != null)
                {
                    _stopEvent.Set();
                }
            }
        }
    }
}
