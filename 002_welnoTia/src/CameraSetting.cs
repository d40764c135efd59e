/*
 * Plain serializable data classes describe one camera and its optional pan-tilt-zoom setup. A
 * CameraSetting holds one PTZSettings, which holds a list of PTZZone entries. Each zone carries
 * its outline twice: once as geographic LatLongPoint values and once as System.Drawing PointF
 * points. The classes hold no logic, and no constructor creates the nested objects or lists, so
 * whatever fills them must create them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

[Serializable]
public class CameraSetting
{
    public string Name { get; set; }
    public int CameraId { get; set; }
    public string ExternalCameraReference { get; set; }
    
    /// <summary>
    /// Null until assigned. PTZSettings and the types it contains are also [Serializable], which
    /// binary serialization of a CameraSetting needs for nested objects.
    /// </summary>
    public PTZSettings PTZSettings { get; set; }
}

[Serializable]
public class LatLongPoint
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}



[Serializable]
public class PTZSettings
{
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
    /// <summary>
    /// Stays null until a caller or deserializer assigns it, so readers should null-check before
    /// iterating.
    /// </summary>
    public List<PTZZone> PTZZones { get; set; }
}

[Serializable]
public class PTZZone
{
    public string ZoneName { get; set; }
    public int ZoneIndex { get; set; }
    public int ZoneWeight { get; set; }
    public double ZoneHeading { get; set; }
    public double ZoneTilt { get; set; }
    public double ZoneDistance { get; set; }
    /// <summary>
    /// Two separate outline representations of the same zone; nothing in these classes keeps them
    /// in step, so code that edits one must update the other itself.
    /// </summary>
    public List<LatLongPoint> latLongPoints { get; set; }
    public List<PointF> PTZZoneRegionPoints { get; set; }
    public bool AlertInclusionIsInsidePoly { get; set; }
}
