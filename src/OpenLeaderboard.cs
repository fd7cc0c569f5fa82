/*
 * Makes the Button on this GameObject open the leaderboard UI through LeaderboardManager when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OpenLeaderboard : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }
    void OnClicked()
    {
        TalroDor.social.LeaderboardManager.ShowLeaderboardUI();
    }
}
