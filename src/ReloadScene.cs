/*
 * Makes the Button on this GameObject load the scene at build index 0, replacing the loaded
 * scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class ReloadScene : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }
    void OnClicked()
    {
        SceneManager.LoadScene(0);
    }
}
