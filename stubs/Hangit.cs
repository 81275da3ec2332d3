// Stand-in for the Hangit offer-wall plug-in: no wall is shown, opening it is logged.
using UnityEngine;

public class Hangit
{
    public static void Init()
    {
        Debug.Log("Hangit initialized");
    }

    public static void OpenWallet()
    {
        Debug.Log("Hangit wallet opened");
    }
}
