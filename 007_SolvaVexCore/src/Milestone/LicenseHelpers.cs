/*
 * Keeps a per-plugin license record in step with the license data held by the VideoOS license
 * framework, by packing the record into the license's CustomData string and unpacking it again.
 * CustomData reads the server copy back through GetCustomDataFromString and compares its Issued
 * time with the caller's record to decide between taking a newly issued license and updating usage
 * of the current one. Device-day usage is charged by UpdateCustomDataUsage, which turns elapsed
 * time multiplied by device count into ticks used and moves Expiry. Each path ends by writing the
 * record back with GetStringFromCustomData and setting the license's Expire, so both ref arguments
 * change in place.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using SolvaVex.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.License;

namespace SolvaVex.Core.Milestone
{
    public static class LicenseHelpers
    {
        #region Custom Data Helpers
        /// <summary>
        /// Produces "Name=Value;" pairs for the record's properties, then the literal "ExtraInfo:"
        /// followed by the extra pairs in the same form, for example
        /// "NODevs=3;...;ExtraInfo:Site=A;". The parser depends on that marker and those
        /// separators.
        /// </summary>
        public static string GetStringFromCustomData(SPLICCustomData CDta, ExtraInfo ExInfo)
        {
            try
            {
                // Only the seven properties below are set on a fresh object, so other properties
                // of the caller's record reach the string only with their default values.
                var CCDta = new SPLICCustomData();
                //only copy the things we need!
                CCDta.Expiry = CDta.Expiry;
                CCDta.Issued = CDta.Issued;
                CCDta.LastUpdated = CDta.LastUpdated;
                CCDta.NODevs = CDta.NODevs;
                CCDta.DevDaysIssued = CDta.DevDaysIssued;
                CCDta.DevTicksUsed = CDta.DevTicksUsed;
                CCDta.LicType = CDta.LicType;
                var NVPs = ReflectionHelper.GetObjectPropertyNameValues(CCDta);
                string StrDta = "";
                foreach (var NVP in NVPs)
                {
                    StrDta = StrDta + NVP.Name + "=" + NVP.Value.ToString() + ";";
                }

                StrDta = StrDta + "ExtraInfo:";
                foreach (var ExNV in ExInfo.NameValuePairs)
                {
                    StrDta = StrDta + ExNV.Name + "=" + ExNV.Value.ToString() + ";";
                }
                //check the max length of customdata.
                if (StrDta.Length > 250)
                {
                    Log.LogError("Custom data too Long to Store in MSSettings", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                }
                return StrDta;
            }
            catch (Exception ex)
            {

                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                // On any exception the caller gets an empty string, and CustomData then stores
                // that as the license's CustomData.
                return "";
            }
        }
        /// <summary>
        /// Turns a string built by GetStringFromCustomData back into a record; if the "ExtraInfo:"
        /// marker is missing, IndexOf gives -1, Substring throws, and the catch returns a
        /// default-constructed record.
        /// </summary>
        public static SPLICCustomData GetCustomDataFromString(string cstdtastr)
        {
            try
            {
                string extrainfostr = "ExtraInfo:";
                var ExInfoStr = cstdtastr.Substring(cstdtastr.IndexOf(extrainfostr));
                var LICCuSTdtaStr = cstdtastr.Remove(cstdtastr.IndexOf(extrainfostr));
                var LICCuSTdtaStrarray = LICCuSTdtaStr.Split(Convert.ToChar(";"));
                var ExInfoStrarray = ExInfoStr.Remove(0, extrainfostr.Length).Split(Convert.ToChar(";"));
                var ExInfo = new ExtraInfo();
                // Pieces that do not split into exactly two parts are skipped, which drops the
                // empty piece after the final ';' and any value that itself contains '='.
                foreach (var exstr in ExInfoStrarray)
                {
                    var prt = exstr.Split(Convert.ToChar("="));
                    if (prt.Length == 2)
                    {
                        var tmp = new NameValuePair(prt[0], prt[1]);
                        ExInfo.NameValuePairs.Add(tmp);
                    }
                }
                var newdta = new SPLICCustomData { CustInfo = ExInfo };

                // Defaults for any property the string does not name: thirty days of validity, one
                // device and no usage.
                newdta.Expiry = DateTime.UtcNow.AddDays(30); //set someday in the future...
                newdta.Issued = DateTime.UtcNow;
                newdta.LastUpdated = DateTime.UtcNow;
                newdta.NODevs = 1;
                newdta.DevDaysIssued = 0;
                newdta.DevTicksUsed = 0;
                newdta.LicType = SPLicenseType.DeviceCountWithExpiry;//default to this type if not in the string!
                var TrgtDta = newdta;
                var PropInfos = ReflectionHelper.GetObjectProperties(TrgtDta, false);
                // Every property is checked against every pair, so if a name appears twice the
                // later pair wins.
                foreach (var prop in PropInfos)
                {
                    foreach (var str in LICCuSTdtaStrarray)
                    {
                        var prt = str.Split(Convert.ToChar("="));
                        if (prt.Length == 2)
                        {
                            if (prop.Name == prt[0])
                            {
                                try
                                {
                                    if (prop.PropertyType == typeof(SPLicenseType))
                                    {

                                        // Enum values go through Utils.GetEnum because
                                        // Convert.ChangeType does not convert a string to an enum.
                                        prop.SetValue(TrgtDta, Utils.GetEnum<SPLicenseType>(prt[1].ToString()));
                                    }
                                    else
                                    {
                                        prop.SetValue(TrgtDta, Convert.ChangeType(prt[1], prop.PropertyType));
                                    }
                                }
                                catch (Exception)
                                {
                                    // When conversion fails the raw string is assigned, which only
                                    // succeeds for string properties; any other exception here
                                    // goes on to the outer catch.
                                    prop.SetValue(TrgtDta, prt[1]);
                                }
                            }
                        }
                    }
                }

                return TrgtDta;
            }
            catch (Exception)
            {

                return new SPLICCustomData();
            }
        }
        #endregion Custom Data Helpers
        #region Milestone License Helpers
        /// <summary>
        /// Merges the license's stored CustomData with the caller's record. The four branches are
        /// tested in order and only the first match runs.
        /// </summary>
        public static void CustomData(ref LicenseInformation CurrentServerLicense, ref SPLICCustomData Cusinfo)
        {
            try
            {
                var serverDta = GetCustomDataFromString(CurrentServerLicense.CustomData);
                if (serverDta == null)
                {
                    Log.LogError("Custom Info Missing from License File", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return;
                }

                // A later Issued time on the server copy means a new license was issued since the
                // caller's record was last taken.
                if (Cusinfo != null && serverDta.Issued > Cusinfo.Issued) //a new license has been issued!
                {
                    if (serverDta.LicType == SPLicenseType.DeviceDays) //This is for adding device tickets to existing license.
                    {
                        int DevDaysLeftOver = 0;
                        // Usage on the old license is charged before anything is replaced, so
                        // unused device-days (say 24) carry over into the new issue's
                        // DevDaysIssued.
                        Cusinfo = UpdateCustomDataUsage(Cusinfo, out DevDaysLeftOver);
                        if (DevDaysLeftOver > 0)
                            serverDta.DevDaysIssued += DevDaysLeftOver;
                        // Expiry is captured before the copy because the remaining time on the old
                        // license is added below.
                        var CusInfoExpiry = Cusinfo.Expiry;
                        Cusinfo.Issued = serverDta.Issued;
                        Cusinfo.NODevs = serverDta.NODevs;
                        Cusinfo.DevTicksUsed = serverDta.DevTicksUsed;
                        Cusinfo.LicType = serverDta.LicType;
                        Cusinfo.CustInfo = serverDta.CustInfo;
                        // If the old expiry is 5 days away, Cusinfo.Expiry, which still holds that
                        // value, becomes 10 days away.
                        if (CusInfoExpiry > DateTime.UtcNow)//add the leftover time
                        {
                            var rmngtime = CusInfoExpiry - DateTime.UtcNow;
                            if (rmngtime.TotalDays > 0)
                            {
                                Cusinfo.Expiry = Cusinfo.Expiry.AddDays(rmngtime.TotalDays);
                            }

                        }
                        CurrentServerLicense.Expire = Cusinfo.Expiry;
                        var custstr = GetStringFromCustomData(Cusinfo, serverDta.CustInfo);
                        CurrentServerLicense.CustomData = custstr;//store the custom license data in the license string

                        foreach (LicenseItem tmpitm in CurrentServerLicense.ItemIdentifications)
                        {
                            tmpitm.ItemTrialEnd = Cusinfo.Expiry;
                        }
                    }
                    else if (serverDta.LicType == SPLicenseType.DeviceCountWithExpiry) //easy do the full license replace
                    {
                        // For other license types the server record replaces the caller's record
                        // outright, so no usage is carried over.
                        Cusinfo = serverDta;
                        CurrentServerLicense.Expire = serverDta.Expiry;
                        Cusinfo.CustInfo = serverDta.CustInfo;
                        var custstr = GetStringFromCustomData(Cusinfo, serverDta.CustInfo);
                        CurrentServerLicense.CustomData = custstr;
                    }
                    else //easy do the full license replace
                    {
                        Cusinfo = serverDta;
                        CurrentServerLicense.Expire = serverDta.Expiry;
                        Cusinfo.CustInfo = serverDta.CustInfo;
                        var custstr = GetStringFromCustomData(Cusinfo, serverDta.CustInfo);
                        CurrentServerLicense.CustomData = custstr;//store the custom license data in the license string
                    }
                    // Any newly issued license takes the license out of trial mode.
                    CurrentServerLicense.TrialMode = false;
                }
                else if (Cusinfo == null && serverDta.LicType == SPLicenseType.DeviceDays || Cusinfo != null && Cusinfo.LicType == SPLicenseType.DeviceDays && Cusinfo.LastUpdated < DateTime.UtcNow.AddMinutes(-1))
                {
                    if (Cusinfo == null) Cusinfo = serverDta;
                    CurrentServerLicense.Expire = Cusinfo.Expiry;
                    // NODevs only ever rises to the current item count and never falls, so devices
                    // that are removed keep being charged.
                    if (CurrentServerLicense.ItemIdentifications.Count != Cusinfo.NODevs)
                    {
                        //we aggregate over time the amount of devices that have existed and use that number for the ticks accumulation.
                        if (CurrentServerLicense.ItemIdentifications.Count > Cusinfo.NODevs)
                        {
                            Cusinfo.NODevs = CurrentServerLicense.ItemIdentifications.Count;
                        }
                    }
                    int DevDaysLeftOver = 0;
                    Cusinfo = UpdateCustomDataUsage(Cusinfo, out DevDaysLeftOver);
                    var custstr = GetStringFromCustomData(Cusinfo, Cusinfo.CustInfo);
                    CurrentServerLicense.CustomData = custstr;//store the custom license data in the license string
                    // Every license item's trial end is set to the recomputed expiry, just as in
                    // the new-issue DeviceDays path.
                    foreach (LicenseItem tmpitm in CurrentServerLicense.ItemIdentifications)
                    {
                        tmpitm.ItemTrialEnd = Cusinfo.Expiry;
                    }
                }
                else if (Cusinfo == null && serverDta.LicType == SPLicenseType.DeviceCountWithExpiry || Cusinfo != null && Cusinfo.LicType == SPLicenseType.DeviceCountWithExpiry)
                {
                    if (Cusinfo == null) Cusinfo = serverDta;
                    CurrentServerLicense.Expire = Cusinfo.Expiry;
                    var custstr = GetStringFromCustomData(Cusinfo, Cusinfo.CustInfo);
                    CurrentServerLicense.CustomData = custstr;//store the custom license data in the license string

                }
                else
                {
                    if (Cusinfo == null) Cusinfo = serverDta;
                    CurrentServerLicense.Expire = Cusinfo.Expiry;
                    var custstr = GetStringFromCustomData(Cusinfo, Cusinfo.CustInfo);
                    CurrentServerLicense.CustomData = custstr;//store the custom license data in the license string
                }
            }
            catch (Exception ex)
            {

                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// Charges device time since LastUpdated and recomputes Expiry, changing the passed record
        /// in place and returning it. Example: 30 days issued, nothing used, 3 devices, last
        /// updated 2 days ago gives 6 device-days used, 24 left over, 24/3 = 8 days, so Expiry
        /// becomes now plus 8 days.
        /// </summary>
        static SPLICCustomData UpdateCustomDataUsage(SPLICCustomData _CustDta, out int _DeviceDaysLeftOver)
        {
            _DeviceDaysLeftOver = 0;
            //calculate timespan from last update.
            TimeSpan ts = DateTime.UtcNow - _CustDta.LastUpdated;
            var TD = _CustDta.NODevs; //This is the aggregation of the total devices over time.... 
            // Elapsed ticks are multiplied by the device count, so usage is measured in
            // device-ticks.
            long TSTD = Convert.ToInt64((ts.Ticks * TD));
            long DvTckUsd = _CustDta.DevTicksUsed + TSTD;
            var tmpDIssd = _CustDta.DevDaysIssued;
            var prcdws = new TimeSpan(DvTckUsd);
            // The difference is a double and Convert.ToInt32 rounds it to the nearest whole
            // number; the result is negative once usage goes past the days issued.
            _DeviceDaysLeftOver = Convert.ToInt32(tmpDIssd - prcdws.TotalDays);

            var newexpirydys = _DeviceDaysLeftOver;
            // The division spreads the remaining device-days across all devices; with zero devices
            // the leftover is used unchanged as days.
            if (TD > 0)
            {
                newexpirydys = Convert.ToInt32(newexpirydys / TD);
            }

            _CustDta.DevTicksUsed = DvTckUsd;
            _CustDta.LastUpdated = DateTime.UtcNow;
            // When no whole day is left, Expiry is left unchanged, though ticks used and
            // LastUpdated are still advanced.
            if (newexpirydys > 0)
            {
                _CustDta.Expiry = DateTime.UtcNow.AddDays(newexpirydys);

            }
            return _CustDta;
        }
        #endregion Milestone License Helpers
    }
}
