using System;

/// <summary>
/// Schedules the notification for the next daily sponsorship, 24 hours from now, unless
/// notifications are off, and saves that time ("g", as the string of DateTime.ToBinary) for
/// DailySponsorship's countdown.
/// </summary>
public static class Notifications_RunGunIntegration
{
    public static void CreateNew(bool silentNotification)
    {
        DateTime next = DateTime.Now.AddDays(1);
        // Notifications off in the settings ("s") schedules nothing; the countdown still needs "g".
        if (Saving.GetValue<bool>(SaveIDs.INTERNAL_NOTIFICATION_SETTING, true))
        {
            Notifications.Schedule(next, "Daily sponsorship", "Your sponsor has new scrap for you!", silentNotification);
        }
        Saving.data.AddValue(SaveIDs.NEXT_SPONSORSHIP_NOTIFICATION, next.ToBinary().ToString());
        Saving.Save();
    }
}
