/*
 * An asset that schedules or cancels one local notification. AlertTitleID is passed to Cancel and
 * as Schedule's first argument, and it also serves as the localization key for the title, with
 * AlertDescriptionID as the key for the body.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalNotification", menuName = "Cyrevex/LocalNotification")]
public class LocalNotificationGJ : ScriptableObject
{
    public string AlertTitleID;

    public string AlertDescriptionID;

    public void CancelNotification()
    {
        Device.LocalNotifications.Cancel(AlertTitleID);
    }

    public void ScheduleNotification(DateTime time)
    {
        Device.LocalNotifications.Schedule(AlertTitleID, Localization.GetTextWithID(AlertTitleID), Localization.GetTextWithID(AlertDescriptionID), time);
    }
}
