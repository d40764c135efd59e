using System;
using System.Collections.Generic;
using System.Linq;

using VideoOS.Platform.License;

using VideoOS.Platform.ConfigurationItems;
using System.Reflection;
using System.Threading;

using SPCore = SolvaVex.Core;
using SPMS = SolvaVex.Core.Milestone;

namespace SolvaVex.Core.Milestone.ExternalLicensing
{
    /// <summary>
    /// Keeps the plug-in license state up to date on a background thread from construction until
    /// Close. ValidLicense stays true until the first check or repeated failures say otherwise.
    /// </summary>
    public class MilestoneExternalLicenseManager
    {
        //Passed variables
        internal Guid LicensePluginID;
        internal String LicenseTypeName;
        internal VideoOS.Platform.Item MasterServerItem;

        // self-determined variables
        private Boolean IsValid = true;
        private Boolean Closing = false;

        // Milestone License Manager
        internal LicenseInformation CurrentLicense = null;
        internal LicenseManager MilestoneLicenseManager = null;

        // Check thread
        private System.Threading.Thread LicenseCheckThread = null;

        // The Custom Info Object
        private SPCore.Constructs.SPLICCustomData Cusinfo = null;
        public SPCore.Constructs.SPLICCustomData SPCustomData
        {
            get
            {
                return Cusinfo;
            }
        }

        /// <summary>
        /// Indicator whether the license is valid
        /// </summary>
        public Boolean ValidLicense
        {
            get
            {
                return IsValid;
            }
        }

        /// <summary>
        /// Indicator whether it has been successfull since last
        /// </summary>
        public Boolean SuccessfullCheck
        {
            get;set;
        }

        /// <summary>
        /// External License Constructor
        /// </summary>
        /// <param name="_LicensePluginID">The License Plugin GUID of the plugin to check</param>
        /// <param name="_LicenseTypeName">The Type of License</param>
        /// <param name="_MasterServerItem">The master server item</param>
        public MilestoneExternalLicenseManager( Guid _LicensePluginID, String _LicenseTypeName, VideoOS.Platform.Item _MasterServerItem )
        {
            try
            {
                SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager Construct", "Construct Called", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                MasterServerItem = _MasterServerItem;
                LicensePluginID = _LicensePluginID;
                LicenseTypeName = _LicenseTypeName;

                SuccessfullCheck = false;
               

                // start the license check thread
                if (LicenseCheckThread == null)
                {
                    // The null test always passes in a new instance, so each manager starts
                    // exactly one check thread.
                    LicenseCheckThread = new Thread(delegate () { CheckLicense(); });
                    // Background thread, so it cannot keep the process alive if Close is never
                    // called.
                    LicenseCheckThread.IsBackground = true;
                    LicenseCheckThread.Start();
                }

                SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager", "License Check Thread Started", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );
            }
            catch ( Exception e1 )
            {
                SPCore.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
            }
        }

        /// <summary>
        /// Checks the Milestone License
        /// </summary>
        private void CheckLicense()
        {
            Boolean ValidLicense = false;

            // Counts failed fetches in a row. A success resets it, and more than five in a row
            // marks the license invalid.
            int ConsFailures = 0;
            int SleepTime = 3600; // 3600 = 60 Minutes

            while ( !Closing )
            {
                try
                {
                    SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager", "Getting Latest License Information", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                    // get the license information from Milestone
                    Boolean GotLic = GetLicenseInfo( out ValidLicense );

                    if ( GotLic )
                    {
                        SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager", "License Information Refreshed: License Valid = " + ValidLicense, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                        // IsValid and SuccessfullCheck are written here and read by other threads
                        // without a lock.
                        IsValid = ValidLicense;
                        SuccessfullCheck = true;
                        ConsFailures = 0;

                        // reset sleep time
                        if ( !IsValid )
                        {
                            // An invalid license is rechecked about every 30 seconds, a valid one
                            // about every 60 minutes.
                            SleepTime = 30; // 30 seconds
                        }
                        else
                        {
                            SleepTime = 3600; // Reset to 60 Minutes
                        }

                        // wait until next recheck
                        for ( int i = 0; i <= SleepTime; i++ )
                        {
                            if ( !Closing )
                            {
                                ManualResetEvent a = new ManualResetEvent( false );

                                // Nothing ever signals this new event, so each WaitOne is just a 1
                                // second sleep.
                                a.WaitOne( 1000 ); // Wait for closing event
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager", "Could not Get License Information: Error", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                        // maybe we are just testing the server
                        ConsFailures++;

                        // The sixth failure in a row is the first to clear IsValid. Until then the
                        // last known state is kept.
                        if ( ConsFailures > 5 )
                        {
                            IsValid = false;
                        }
                    }
                }
                catch ( Exception e1 )
                {
                    SPCore.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
                }

                // wait until next recheck
                for ( int i = 0; i <= 30; i++ )
                {
                    if ( !Closing )
                    {
                        ManualResetEvent a = new ManualResetEvent( false );

                        a.WaitOne( 1000 ); // Wait for closing event
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the License Information from the License Plugin matching the
        /// required parameters
        /// </summary>
        /// <param name="_ValidLicense">True if valid</param>
        private Boolean GetLicenseInfo( out Boolean _ValidLicense )
        {
            //Default license to false
            _ValidLicense = false;

            LicenseInformation UserLic;

            try
            {
                // Instantiate the license manager object
                MilestoneLicenseManager = new LicenseManager(MasterServerItem.FQID.ServerId.UserContext);

                // Get the latest license info from Milestone
                UserLic = MilestoneLicenseManager.GetLicense(LicensePluginID, LicenseTypeName);

                // We also check the ReservedLicenseManager
                // to see if this is an evaluation license. If the user has
                // done a valid activation and then deactived the license
                // then the Evaluation license *should* no longer apply
                // We already use the Reserved License to check the device
                // counts

                // Get the reserved license manager license information
                // This reigns supreme!
                CurrentLicense = MilestoneLicenseManager.ReservedLicenseManager.GetLicenseInformation(LicensePluginID, LicenseTypeName);
                
                // If there is no reserved licence, then we check the
                // license that we got from the Milestone license manager
                // and if we have that then we respect that license
                if (CurrentLicense == null)
                {
                    if (UserLic!=null)
                    {
                        CurrentLicense = UserLic;
                    }
                }

                // if we didn't find any, then return false
                if ( CurrentLicense == null )
                {
                    SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager", "No License Found: Has the Plugin been Installed?", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                    return false;
                }

                // A license without custom data counts as a failed fetch, so it adds to the
                // failure count.
                if ( string.IsNullOrEmpty( CurrentLicense.CustomData) )
                {
                    return false;
                }


                // if the license is valid, then check whether its within date
                if ( DateTime.Now <= CurrentLicense.Expire )
                {
                    _ValidLicense = true;
                }

                // Convert Custom Data to Useable this.Custom Info object
                SPCore.Milestone.LicenseHelpers.CustomData( ref CurrentLicense, ref Cusinfo );
                
                // release the license manager
                MilestoneLicenseManager = null; 

                return true;
            }
            catch ( Exception e1 )
            {
                SPCore.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
            }

            // release the license manager
            MilestoneLicenseManager = null; 

            return false;
        }

        /// <summary>
        /// Stops the Thread
        /// </summary>
        public void Close()
        {
            try
            {
                SPCore.Logger.Log.LogEvent( SPCore.Constructs.LogPriority.Full, "MilestoneExternalLicenseManager Close", "Close Called", MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name );

                // The check thread reads this flag between its 1 second waits, so it normally
                // stops within a second or two.
                Closing = true;

                // close the after we have waited for up to 20 seconds for it to close
                if ( LicenseCheckThread != null )
                {
                    // Waits at most 20 seconds. If the thread has not ended by then, the reference
                    // is dropped anyway.
                    LicenseCheckThread.Join( 20000 );
                    LicenseCheckThread = null;
                }
            }
            catch ( Exception e1 )
            {

                SPCore.Logger.Log.LogError( e1, MethodInfo.GetCurrentMethod().DeclaringType.Name, MethodInfo.GetCurrentMethod().Name, false );
            }
        }

        /// <summary>
        /// Gets the Licensed Items
        /// </summary>
        /// <param name="_DeviceList">The List of Devices to confirm</param>
        /// <returns></returns>
        public List<VideoOS.Platform.License.LicenseItem> GetLicensedItems( List<VideoOS.Platform.License.LicenseItem> _DeviceList)
        {
            // Fetches the license again on the caller's thread, so this may run at the same time
            // as the background check and overwrite CurrentLicense.
            Boolean ValidLicense = false;

            // Get the latest license information
            GetLicenseInfo( out ValidLicense );

            // Create a new list
            List<VideoOS.Platform.License.LicenseItem> LicenceItems = new List<VideoOS.Platform.License.LicenseItem>();


            // Check the site option first.
            // Yes we still want the current license check

            if ( CurrentLicense == null )
            {
                // we have no license information so return the empty list
                return LicenceItems;
            }


            // if license is Site license type then return all items in the real Milestone license manager
            if ( Cusinfo.LicType == Core.Constructs.SPLicenseType.SiteLicense )
            {
                // if we have a valid Milestone license then we return all the
                // device items
                if ( CurrentLicense.Expire >= DateTime.UtcNow )
                {
                    return _DeviceList;
                }
                else
                {
                    return LicenceItems; // Happily redundent but safe
                }
            }
            

            if ( Cusinfo.LicType == Core.Constructs.SPLicenseType.DeviceCountWithExpiry )
            {
                // Check the expiry dates
                // The expiry dates should NOT exceed the Milestone trial
                // license dates
                if ( CurrentLicense.Expire >= DateTime.UtcNow && Cusinfo.Expiry >= DateTime.UtcNow )
                {
                    return CurrentLicense.ItemIdentifications.ToList();
                }
                else
                {
                   // we have no license information so return the empty list
                    return LicenceItems;
                }
            }

            // We did not hit the first two conditions so we just *assume*
            // that this is a hardware count license which we don't use anymore
            // so we return the license items from Milestone
            return CurrentLicense.ItemIdentifications.ToList();
        }
    }
}
