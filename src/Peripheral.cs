using System.Runtime.InteropServices;

/// <summary>
/// A NODE device found by a scan, filled in place by the native plug-in.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Peripheral
{
    public string name;
    public string UUID;
}
