// Stand-in for the Android location bridge plug-in: it reads the engine's location service.
using UnityEngine;

public class AndroidElementBridge
{
    public static double GetLongitude()
    {
        return Input.location.lastData.longitude;
    }

    public static double GetLatitude()
    {
        return Input.location.lastData.latitude;
    }
}
