using UnityEngine;
using AppetizerPlugin;
using System;

/// <summary>
/// Schedules local notifications from player state. RefreshAll cancels everything and then, only
/// once the player state is prepared, re-registers four groups: inactivity reminders, the next free
/// gift, heart refill and free-heart expiry, and gate unlock. Each registration reads the current
/// times from the gift, heart or game service. Past times are skipped, so only future notifications
/// are scheduled. Every notification gets a fixed id and the shared localized title.
/// </summary>
public sealed class PushNotifications
{
    private readonly PlayerStateManager playerStateManager_;

    private readonly PlayerGiftService giftService_;
    private readonly PlayerHeartService heartService_;
    private readonly PlayerGameService gameService_;

    /// <summary>
    /// These are delays in seconds from the time RefreshAll runs: 259200 for three days and 604800
    /// for seven days.
    /// </summary>
    public int retention0_seconds = 60 * 60 * 24 * 3; // 3 days
    public int retention1_seconds = 60 * 60 * 24 * 7; // week

    public PushNotifications(PlayerStateManager playerStateManager)
    {
        playerStateManager_ = playerStateManager;
        // The services are resolved once here, so this object must be created after the state
        // manager has been initialized.
        giftService_ = playerStateManager.GetService<PlayerGiftService>();
        heartService_ = playerStateManager.GetService<PlayerHeartService>();
        gameService_ = playerStateManager.GetService<PlayerGameService>();

    }

    /// <summary>
    /// PushNotifications @refresh all - 푸시를 초기화하고 필요한 항목을 다시 예약.
    /// </summary>
    public void RefreshAll()
    {
        // Clearing always happens first. Before Prepare completes, or after Clear resets
        // HasPrepared, a refresh leaves no notifications scheduled.
        ClearAll();
        
        if (playerStateManager_.HasPrepared)
        {
            RegisterRetentionPush();
            RegisterFreeGiftPush();
            RegisterHeartPush();
            RegisterGatePush();
        }
    }

    /// <summary>
    /// PushNotifications @clear all - 등록된 알림 흔적을 제거.
    /// </summary>
    public void ClearAll()
    {
        NotificationServicesCompat.ClearAllNotifications();
        NotificationServicesCompat.CancelAllNotifications();
    }

    /// <summary>
    /// PushNotifications @register retention push - 3일/1주 후 알림을 예약.
    /// </summary>
    private void RegisterRetentionPush()
    {
        var message = Locale.Text("push.inactive_user");

        {
            // Each refresh moves the inactivity reminders forward, so they fire only if the app is
            // not opened again within the delay.
            var fireDate_utc = DateTime.UtcNow.AddSeconds(retention0_seconds).ToUniversalTime();
            var push = CreateNotification("retention_0", message, fireDate_utc);
            NotificationServicesCompat.ScheduleNotification(push);
        }

        {
            var fireDate_utc = DateTime.UtcNow.AddSeconds(retention1_seconds).ToUniversalTime();
            var push = CreateNotification("retention_1", message, fireDate_utc);
            // The second reminder repeats weekly after its first firing, while the three-day one
            // fires once.
            push.repeatInterval = LocalNotificationCompat.CalendarUnit.week;
            NotificationServicesCompat.ScheduleNotification(push);
        }
    }

    /// <summary>
    /// PushNotifications @register free gift push - 다음 무료 선물 알림을 등록.
    /// </summary>
    private void RegisterFreeGiftPush()
    {
        var fireDate_utc = giftService_.GetNextGiftTimeUtc();
        // A gift time that is now or already past is not scheduled.
        if (DateTime.UtcNow >= fireDate_utc) return;

        var push = CreateNotification("free_gift", Locale.Text("push.free_gift_msg"), fireDate_utc);
        NotificationServicesCompat.ScheduleNotification(push);
    }

    /// <summary>
    /// PushNotifications @register heart push - 하트 충전 완료/만료 전 알림을 등록.
    /// </summary>
    private void RegisterHeartPush()
    {
        if (GameConfig.Default.features.heart == false) return;

        var fullChargeTime = heartService_.GetNextFullChargeTime_utc();
        // A null full-charge time means there is no refill to announce.
        if (fullChargeTime != null) 
        {
            var push = CreateNotification("heart_full", Locale.Text("push.heart_full_msg"), 
                fullChargeTime.Value);
            NotificationServicesCompat.ScheduleNotification(push);
        }

        var isFreeHeart = heartService_.GetCurrentHeartType() == HeartType.FREE_HOURS;
        if (isFreeHeart) 
        {
            var limitTime = heartService_.GetFreeLimitTime_utc();
            // Warnings go out one day and one hour before the free period ends. For a limit at
            // 20:00, they fire at 20:00 the day before and at 19:00. Each is scheduled only while
            // that time is still ahead.
            var limitTime1 = limitTime.AddDays(-1);
            var limitTime2 = limitTime.AddHours(-1);
            var currentTime = DateTime.UtcNow;

            if (limitTime1 > currentTime) 
            {
                var push = CreateNotification("heart_expire_1", 
                    Locale.Text("push.heart_expire_1_msg"),
                    limitTime1);
                NotificationServicesCompat.ScheduleNotification(push);
            }

            if (limitTime2 > currentTime) 
            {
                var push = CreateNotification("heart_expire_2", 
                    Locale.Text("push.heart_expire_2_msg"),
                    limitTime2);
                NotificationServicesCompat.ScheduleNotification(push);
            }
        }
    }

    /// <summary>
    /// PushNotifications @register gate push - 게이트 자동 오픈 알림을 등록.
    /// </summary>
    private void RegisterGatePush()
    {
        var stayLevel = gameService_.GetStayLevel();
        var gateState = gameService_.GetGateState(LevelId.WorldLevel(stayLevel));
        // Only a gate at the current stay level that is in the OPENED state, with a known unlock
        // time still in the future, gets a notification.
        if (gateState == null || gateState.progress != GateProgress.OPENED) return;

        var fullUnlockTime = gateState.GetFullUnlockTime();
        if (fullUnlockTime == null) return;

        var fireDate_utc = fullUnlockTime.Value;
        if (DateTime.UtcNow >= fireDate_utc) return;

        var push = CreateNotification("gate_open", Locale.Text("push.gate_open_msg"), fireDate_utc);
        NotificationServicesCompat.ScheduleNotification(push);
    }

    /// <summary>
    /// PushNotifications @create notification - 공통 제목과 발송 시간을 가진 알림을 생성.
    /// </summary>
    private static LocalNotificationCompat CreateNotification(string id, string text, DateTime fireDate_utc)
    {
        var notification = new LocalNotificationCompat(id)
        {
            title = Locale.Text("push.title"),
            text = text,
            fireDate_utc = fireDate_utc
        };
        return notification;
    }
}
