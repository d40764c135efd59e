/*
 * Serializable pan-tilt-zoom camera configuration: GPS position and heading, field of view,
 * viewing depths, tilt angle range and tilt sign flags, random patrol timing, and a list of
 * PTZZone entries. Enabled_GPS and Enabled_PTZ are separate flags stored beside their values, and
 * PTZZones starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PTZSettings
{
    public PTZSettings()
    {
    }
    public bool Enabled_GPS { get; set; }
    public double Longitude { get; set; }
    public double Latitude { get; set; }
    public double Camera_Home_Heading { get; set; }
    public double Horiz_FieldOfView { get; set; }
    public double Default_viewing_Depth_M { get; set; }
    public bool Enabled_PTZ { get; set; }
    public double Camera_Zone_Heading { get; set; }
    public double HorizontalRange { get; set; }
    public double Maximum_viewing_Depth_M { get; set; }
    public double Mimimum_viewing_Depth_M { get; set; }
    public bool ReverseTiltValue { get; set; }
    public bool NoNegTiltValue { get; set; }
    public double Camera_Start_Tilt_Angle { get; set; }
    public double Camera_End_Tilt_Angle { get; set; }
    public double Default_Tilt_Angle { get; set; }
    public bool Enable_Random_Patrol { get; set; }
    public int Patrol_Move_Frequency_Sec { get; set; }
    public List<PTZZone> PTZZones { get; set; }
}
