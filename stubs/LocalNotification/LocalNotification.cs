// Stand-in for the game's native local-notification plug-in (Android): prints what is scheduled and cleared.
using System;
using UnityEngine;

public static class LocalNotification
{
    public static void SendNotification(int id, long delayMs, string title, string message, Color bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
        => Console.WriteLine("[LocalNotification] #" + id + " in " + delayMs + " ms: " + title + " - " + message);

    public static void ClearNotifications() => Console.WriteLine("[LocalNotification] cleared");
}
