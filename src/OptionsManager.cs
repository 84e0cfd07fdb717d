/*
 * Holds the options and purchase flags in public fields; LoadOptions fills them from PlayerPrefs
 * and SaveOptions writes them back, so a field changed between the two is stored only once
 * SaveOptions runs. The constructor sets Instance, so it returns the most recently built object.
 */
using UnityEngine;

/// <summary>
/// The player's options and purchases, kept in PlayerPrefs.
/// </summary>
public class OptionsManager
{
    public enum BuildType
    {
        GOOGLE,
        SAMSUNG,
        AMAZON,
        AMAZONROW
    }

    /// <summary>
    /// These two are static, so all instances share them, and they are not stored with the options.
    /// </summary>
    public static BuildType CurrentBuildType = BuildType.GOOGLE;
    public static bool NeedFlurry = true;

    // Store product ids.
    public const string LevelsOpenedId = "levels_opened";
    public const string TimerUnlockedId = "hint_timer_unlock";

    const string mSoundKey = "sound_on";
    const string mMusicKey = "music_on";
    const string mNotificationsKey = "notifications_on";
    const string mLevelsOpenedKey = "levels_opened";
    const string mTimerUnlockedKey = "timer_unlocked";
    const string mLastHintUseTimeKey = "last_hint_use_time";

    public bool mSoundOn = true;
    public bool mMusicOn = true;
    public bool mNotificationsOn = true;
    public bool mLevelsOpened = false;
    public bool mTimerUnlocked = false;

    /// <summary>
    /// Seconds since 1 Jan 2012 of the last free hint.
    /// </summary>
    public double mLastHintUseTime = 0;

    public OptionsManager()
    {
        Instance = this;
    }

    public static OptionsManager Instance { get; set; }

    public void LoadOptions()
    {
        mSoundOn = LoadBool(mSoundKey, true);
        mMusicOn = LoadBool(mMusicKey, true);
        mNotificationsOn = LoadBool(mNotificationsKey, true);
        mLevelsOpened = LoadBool(mLevelsOpenedKey, false);
        mTimerUnlocked = LoadBool(mTimerUnlockedKey, false);

        // Kept as text, as a float would round it to minutes.
        double time;
        // A missing or unparsable entry leaves mLastHintUseTime as it was, 0 on a new instance.
        if (double.TryParse(PlayerPrefs.GetString(mLastHintUseTimeKey), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out time))
        {
            mLastHintUseTime = time;
        }
    }

    public void SaveOptions()
    {
        PlayerPrefs.SetInt(mSoundKey, mSoundOn ? 1 : 0);
        PlayerPrefs.SetInt(mMusicKey, mMusicOn ? 1 : 0);
        PlayerPrefs.SetInt(mNotificationsKey, mNotificationsOn ? 1 : 0);
        PlayerPrefs.SetInt(mLevelsOpenedKey, mLevelsOpened ? 1 : 0);
        PlayerPrefs.SetInt(mTimerUnlockedKey, mTimerUnlocked ? 1 : 0);
        // The round-trip format "R" with the invariant culture writes digits that LoadOptions
        // parses back to the same double, whatever the device's culture.
        PlayerPrefs.SetString(mLastHintUseTimeKey, mLastHintUseTime.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// SaveOptions stores the flags as the ints 1 and 0; a key never saved gives _default, and any
    /// stored nonzero value reads as true.
    /// </summary>
    private static bool LoadBool(string _key, bool _default)
    {
        if (!PlayerPrefs.HasKey(_key))
        {
            return _default;
        }
        return PlayerPrefs.GetInt(_key) != 0;
    }
}
