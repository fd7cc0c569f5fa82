using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SetText : MonoBehaviour
{

    public string iOSText = "Open Leaderboard";
    public string AndroidText = "Open Leaderboard";
    // Use this for initialization
    void Awake()
    {
        #if UNITY_IOS
        GetComponent<Text>().text = iOSText;
        #elif UNITY_ANDROID
        GetComponent<Text>().text = AndroidText;

        #endif
    }
}
