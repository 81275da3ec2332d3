using System.Runtime.InteropServices;

/// <summary>
/// One set of NODE readings, filled in place by the native plug-in, so the field order is the
/// native layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct NodeData
{
    public float r, g, b;
    public float therm;
    public float climaTemp, light, humidity, pressure;
    public float accelX, accelY, accelZ;
    public float gyroX, gyroY, gyroZ;
    public float magX, magY, magZ;
    public float q0, q1, q2, q3;
    public float oxaALevels, oxaBLevels;
}
