/*
 * Holds two inspector-editable fields, an integer and a message string, and defines no methods.
 */
using UnityEngine;
using UnityEngine.iOS;

public class iOSLocalNotifications : MonoBehaviour {

    public int _notifDelaySecs;
    public string _notifMessage;
}
