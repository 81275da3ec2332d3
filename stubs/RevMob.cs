// Stand-in for the RevMob ads plug-in: a session starts at once and a link opens at once, each
// answered by a message to the game object named at Start, as the plug-in's callbacks are.
using System.Collections.Generic;
using UnityEngine;

public interface IRevMobListener
{
}

public class RevMob
{
    readonly string listener;

    RevMob(string listener)
    {
        this.listener = listener;
    }

    public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName)
    {
        Host.UnitySendMessage(gameObjectName, "SessionIsStarted", "");
        return new RevMob(gameObjectName);
    }

    public RevMobLink CreateLink()
    {
        return new RevMobLink(listener);
    }
}

public class RevMobLink
{
    readonly string listener;

    public RevMobLink(string listener)
    {
        this.listener = listener;
    }

    public void Open()
    {
        Host.UnitySendMessage(listener, "AdDisplayed", "link");
    }
}
