using System;
using UnityEngine;

/// <summary>
/// Asset holding the title and description IDs for one local notification.
/// </summary>
[CreateAssetMenu(fileName = "LocalNotification", menuName = "Cyrevex/LocalNotification")]
public class LocalNotificationGJ : ScriptableObject
{
    public string AlertTitleID;

    public string AlertDescriptionID;

    public void CancelNotification()
    {
    }

    public void ScheduleNotification(DateTime time)
    {
    }
}
