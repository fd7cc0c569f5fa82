using System;
using UnityEngine;

/// <summary>
/// Schedules a local notification on Android with the message and delay set before the call.
/// </summary>
public class AndroidLocalNotifications : MonoBehaviour {

    public int _notificationDelayTimeSec;
    public string _notificationMessage;
    public string _notificationTitle = "Voltar";
    public Color _smallIconColor = new Color(1f, .45f, .1f);

    public void SimpleNotification()
    {
        NotificationManager.Send(TimeSpan.FromSeconds(_notificationDelayTimeSec), _notificationTitle, _notificationMessage, _smallIconColor);
    }
}
