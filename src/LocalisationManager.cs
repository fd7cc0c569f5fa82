using UnityEngine;

/// <summary>
/// The language panel: the language chosen is saved as LANGUAGE, which Lang and the previous
/// messages read.
/// </summary>
public class LocalisationManager : MonoBehaviour
{
    public void OnLanguageSelect(string language)
    {
        PlayerPrefs.SetString("LANGUAGE", language);
        GM.gm.sm.OnLanguageCloseClick();
    }
}
