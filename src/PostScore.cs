/*
 * Each click of the Button on this GameObject reports the inspector-set score, 10 by default, to
 * LeaderboardManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PostScore : MonoBehaviour
{
    public int score = 10;
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }
    void OnClicked()
    {
        TalroDor.social.LeaderboardManager.ReportScore(score);
    }
}
