/*
 * Serializable pair of double latitude and longitude values, used by PTZZone.
 */
using System;

[Serializable]
public class LatLongPoint
{
    public LatLongPoint()
    {
    }
    public Double Latitude { get; set; }
    public Double Longitude { get; set; }
}
