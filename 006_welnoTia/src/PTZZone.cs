/*
 * Serializable PTZ zone: name, index, weight, heading, tilt and distance, with two point lists,
 * latitude and longitude points and System.Drawing PointF points, plus an inside-polygon flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;



[Serializable]
public class PTZZone
{
    public PTZZone()
    { }

    public String ZoneName { get; set; }
    public int ZoneIndex { get; set; }
    public int ZoneWeight { get; set; }
    public double ZoneHeading { get; set; }
    public double ZoneTilt { get; set; }
    public double ZoneDistance { get; set; }
    public List<LatLongPoint> latLongPoints { get; set; }
    public List<PointF> PTZZoneRegionPoints { get; set; }
    public bool AlertInclusionIsInsidePoly { get; set; }

}
