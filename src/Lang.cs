/*
 * Returns the chat's UI words for the language saved in PlayerPrefs under LANGUAGE. Get reads the
 * saved value on every access and rebuilds the cached Lang through For only when that value
 * differs from the cached one, so a language saved elsewhere shows on the next read.
 */
using UnityEngine;

/// <summary>
/// The words the chat header and the wait bubble use, in the language saved as LANGUAGE
/// (ENGLISH, GERMAN or HUNGARIAN; English when none is saved).
/// </summary>
public class Lang
{
    public string Active, SmallMinute, SmallMinutes, SmallHour, SmallHours, Ago, AwayFor, CapitalSeconds, CapitalMinutes, FastModeOn;

    static Lang current;
    static string currentLanguage;

    public static Lang Get
    {
        get
        {
            string language = PlayerPrefs.GetString("LANGUAGE");
            // The null check covers the first read. After that, saving GERMAN and then HUNGARIAN
            // makes the next read build a new Lang, while repeated reads of the same value reuse
            // the cached one.
            if (current == null || language != currentLanguage)
            {
                current = For(language);
                currentLanguage = language;
            }
            return current;
        }
    }

    static Lang For(string language)
    {
        switch (language)
        {
            case "GERMAN":
                return new Lang { Active = "Aktiv", SmallMinute = "Minute", SmallMinutes = "Minuten", SmallHour = "Stunde", SmallHours = "Stunden",
                    Ago = "zuvor", AwayFor = "Abwesend für", CapitalSeconds = "Sekunden", CapitalMinutes = "Minuten", FastModeOn = "Schnellmodus an" };
            case "HUNGARIAN":
                // Singular and plural forms are the same word in this language.
                return new Lang { Active = "Aktív", SmallMinute = "perc", SmallMinutes = "perc", SmallHour = "óra", SmallHours = "óra",
                    Ago = "ezelőtt", AwayFor = "Távol", CapitalSeconds = "másodpercig", CapitalMinutes = "percig", FastModeOn = "Gyors mód bekapcsolva" };
            default:
                return new Lang { Active = "Active", SmallMinute = "minute", SmallMinutes = "minutes", SmallHour = "hour", SmallHours = "hours",
                    Ago = "ago", AwayFor = "Away for", CapitalSeconds = "Seconds", CapitalMinutes = "Minutes", FastModeOn = "Fast mode is on" };
        }
    }
}
