using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace SolvaVex.Core.Milestone.Licensing.Background
{
    /// <summary>
    /// SolvaVex.Core.Milestone.Licensing Background plugin
    /// This background plugin should be used to background process like: polling data, initialize custom data etc.
    /// </summary>
    public class SPLicensingBackgroundPlugin : BackgroundPlugin
    {
        private bool _stop;
        private Thread _thread;

        /// <summary>
        /// Gets the id - used for referencing this background plugin.
        /// Should be configurable in the plugins Definitions class
        /// </summary>
        public override Guid Id => SPLicensingDefinition.SPLicensingBackgroundPlugin;

        /// <summary>
        /// Gets the name of the BackgroundPlugin
        /// </summary>
        public override string Name => "SPLicensing BackgroundPlugin";

        /// <summary>
        /// BackgroundPlugin initialize - called once when Environment is started.
        /// This method shall return immediately - create thread if needed for work.
        /// </summary>
        public override void Init()
        {
            // Init can run again after Close, so the flag is reset before the new thread starts.
            _stop = false;
            _thread = new Thread(Run);
            _thread.Name = "SPLicensing Background Thread";
            _thread.Start();
        }

        /// <summary>
        /// BackgroundPlugin close - called once when Environment is stopped.
        /// </summary>
        public override void Close()
        {
            // This only signals the loop. The thread can run up to 2 seconds longer before it sees
            // the flag and exits.
            _stop = true;
        }

        /// <summary>
        /// Returns List of EnvironmentType where BackgroundPlugin is active
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments => new List<EnvironmentType> { EnvironmentType.Recorder };

        /// <summary>
        /// The background thread
        /// </summary>
        private void Run()
        {
            // Send a log event for "SPLicensing background thread" with "Now starting..." as the message
            EnvironmentManager.Instance.Log(false, "SPLicensing background thread", "Now starting...");

            // The flag is not volatile. The loop relies on the wait call to pick up the change
            // from Close.
            while (!_stop)
            {
                // Each loop has 2 seconds delay
                new ManualResetEvent(false).WaitOne(2000);
            }
            // Send a log event for "SPLicensing background thread" with "Now stopping..." as the message
            EnvironmentManager.Instance.Log(false, "SPLicensing background thread", "Now stopping...");

            // The thread clears its own reference when it exits. A new Init before then would
            // replace the field, and the old thread would then null out the reference to the new
            // one.
            _thread = null;
        }
    }
}
