/*
 * Persists options, best distance, gold and a version string in PlayerPrefs. The static
 * constructor loads options into fields on first use, and each setter updates its field and writes
 * through at once. MaxDistance and gold are read from prefs on every call. PurchaseItem and
 * SaleType are plain data holders for store entries.
 */
using UnityEngine;

public static class Storage
{
    public const string CurrentVersion = "1.0.0";

    private const string Gold = "Gold";
    private const string VibrateOption = "Vibrate";
    private const string MusicPref = "Music";
    private const string SoundPref = "Sound";
    private const string TutorialPref = "Tutorial";
    private const string TitlPref = "Tilt";
    private const string MaxDistancePref = "MaxDistance";
    private const string VersionPref = "Version";

    static Storage()
    {
        Init();
    }

    private static void Init()
    {
        // Defaults apply when no key is stored: vibration is on only if the device has it, and
        // music, sound and tutorial are on. The version defaults to CurrentVersion, so a fresh
        // install reports the current version.
        _vibrate = PlayerPrefs.GetInt(VibrateOption, Options.HasVibro() ? 1 : 0) == 1;
        _music = PlayerPrefs.GetInt(MusicPref, 1) == 1;
        _sound = PlayerPrefs.GetInt(SoundPref, 1) == 1;
        _tutorial = PlayerPrefs.GetInt(TutorialPref, 1) == 1;
        _version = PlayerPrefs.GetString(VersionPref, CurrentVersion);

        // Tilt defaults to 1.0 on screens at least 1024 pixels wide, else 0.6.
        _tilt = PlayerPrefs.GetFloat(TitlPref, Screen.width >= 1024 ? 1.0f : 0.6f);

    }

    /// <summary>
    /// Zeroes gold and resets bonuses before DeleteAll, then reloads defaults so the cached fields
    /// match the emptied prefs.
    /// </summary>
    public static void Reset()
    {
        SaveGold(0);
        BonusInfo.ResetBonuses();

        PlayerPrefs.DeleteAll();
        Init();
    }

    /// <summary>
    /// Stores the distance rounded up, and only when it beats the saved best; 123.2 is saved as
    /// 124.
    /// </summary>
    public static void SaveMaxDistance()
    {
        if(Player.Instance.RunningDistance > MaxDistance)
        {
            PlayerPrefs.SetInt(MaxDistancePref, Mathf.CeilToInt(Player.Instance.RunningDistance));
        }
    }

    #region Options

    private static bool _vibrate;
    public static bool Vibrate
    {
        get { return _vibrate; }
        set
        {
            _vibrate = value;
            PlayerPrefs.SetInt(VibrateOption, value ? 1 : 0);
        }
    }

    private static bool _music;
    public static bool Music
    {
        get { return _music; }
        set
        {
            _music = value;
            PlayerPrefs.SetInt(MusicPref, value ? 1 : 0);
        }
    }

    private static bool _sound;
    public static bool Sound
    {
        get { return _sound; }
        set
        {
            _sound = value;
            PlayerPrefs.SetInt(SoundPref, value ? 1 : 0);
        }
    }

    private static bool _tutorial;
    public static bool Tutorial
    {
        get { return _tutorial; }
        set
        {
            _tutorial = value;
            PlayerPrefs.SetInt(TutorialPref, value ? 1 : 0);
        }
    }

    private static float _tilt;
    public static float Tilt
    {
        get { return _tilt; }
        set
        {
            _tilt = value;
            PlayerPrefs.SetFloat(TitlPref, value);
        }
    }

    /// <summary>
    /// Read from prefs on each access, unlike the cached options.
    /// </summary>
    public static int MaxDistance
    {
        get { return PlayerPrefs.GetInt(MaxDistancePref, 0); }
    }

    private static string _version;
    public static string Version
    {
        get { return _version; }
    }

    public static void UpdateVersionToCurrent()
    {
        _version = CurrentVersion;
        PlayerPrefs.SetString(VersionPref, CurrentVersion);
    }
    #endregion

    #region Bonuses

    public static int GetGold()
    {
        return PlayerPrefs.GetInt(Storage.Gold, 0);
    }

    public static void SaveGold(int gold)
    {
        PlayerPrefs.SetInt(Storage.Gold, gold);
    }

    #endregion
}


public class PurchaseItem
{
    public PurchaseItem(string title, string description, string inAppId, float price, PurchaseIcon icon, bool isReal = true, SaleType sale = null)
    {
        Title = title;
        Description = description;
        InAppId = inAppId;
        Icon = icon;
        Price = price;
        IsReal = isReal;
        Sale = sale;
    }

    public string Title { get; private set; }
    public string Description { get; private set; }
    public string InAppId { get; private set; }
    public PurchaseIcon Icon { get; private set; }
    public float Price { get; private set; }
    public bool IsReal { get; private set; }
    public SaleType Sale { get; private set; }
}

public class SaleType
{
    public Color Label;
    public string Text;
}
