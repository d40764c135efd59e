/*
 * Serializable camera record that pairs a name, a numeric id and an external reference with its
 * PTZSettings.
 */
using System;

[Serializable]
public class CameraSetting
{
    public CameraSetting()
    {
    }
    public String Name { get; set; }
    public int CameraId { get; set; }
    public String ExternalCameraReference { get; set; }
    public PTZSettings PTZSettings { get; set; }
}
