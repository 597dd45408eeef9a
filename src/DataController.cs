/*
 * Loads level definitions from an XML text resource and keeps player progress and settings in
 * PlayerPrefs, under fixed keys and under per-level keys built from a prefix plus the level id. On
 * Awake the XML is parsed and its level elements counted. First-run and version checks then seed
 * default preferences, and the progress keys are read into an in-memory grid of level states. The
 * XML document, the grid and the unlocked count live in fields that later calls read, so the XML
 * and grid methods need Awake to have run. Each save method writes its key and flushes at once
 * with PlayerPrefs.Save.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using static LogicController;

public class DataController : MonoBehaviour
{
    /// <summary>
    /// Stays null if the resource is missing or its text fails to parse, and every XML lookup below
    /// then throws.
    /// </summary>
    XDocument xDoc;

    const string keyAppVersion              = "app_version";
    const string keyDataFlagHelp            = "data_flag_help";
    const string keyDataFlagRate            = "data_flag_rate";
    const string keyDataRateResponse        = "data_rate_response";
    const string keyDataRateLeftLevels      = "data_rate_left_levels";
    const string keyDataRateLeftTime        = "data_rate_left_time";
    const string keyDataRateCurrentDislikes = "data_rate_current_dislikes";
    const string keyDataRateCurrentRateMsgs = "data_rate_current_rate_msgs";
    const string keyDataTotalHints          = "data_total_hints";

    const string keySettingLanguage         = "setting_language";
    const string keySettingColor            = "setting_color";
    const string keySettingVibration        = "setting_vibration";
    const string keySettingSfx              = "setting_sfx";
    const string keySettingMusic            = "setting_music";

    /// <summary>
    /// Per-level keys get the 1-based level id appended, so level 7 is stored under
    /// "data_level_unlocked_7".
    /// </summary>
    const string prefixLevelUnlocked        = "data_level_unlocked_";
    const string prefixLevelPrize           = "data_level_prize_";
    const string prefixLevelResultLives     = "data_level_result_lives_";
    const string prefixLevelResultTime      = "data_level_result_time_";
    const string prefixLevelResultHints     = "data_level_result_hints_";

    bool flagFirstRun;
    /// <summary>
    /// Counts level elements anywhere in the XML, and is both the grid length and the upper bound
    /// of every level loop. It stays 0 when parsing fails, which gives an empty grid.
    /// </summary>
    int dataTotalLevels;
    /// <summary>
    /// Only LoadLevelsGridData increments this, and ResetGameResults is the one place that sets it
    /// back to 0.
    /// </summary>
    int dataLevelsUnlocked;
    int[] dataLevelsGrid;

    void Awake()
    {
        // Resources.Load returns null when no "data" asset exists. Reading its text then throws
        // inside the try, so the failure is logged and Awake carries on.
        TextAsset txtAsset = Resources.Load<TextAsset>("data");

        try
        {
            xDoc = XDocument.Parse(txtAsset.text);
            dataTotalLevels = xDoc.Descendants("level").Count();
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't load XML");
            Debug.LogException(e);
        }

        // Runs before the grid load so that a first run has its defaults written. Both calls run
        // even when the XML failed.
        InitDataCheck();
        LoadLevelsGridData();
    }


    /// <summary>
    /// Detects a fresh install or an update by comparing the saved version with
    /// Application.version. Version throws on strings it can't parse, so the app version must be in
    /// dotted numeric form. For example, saved "1.2.0" against current "1.3.0" compares below 0, so
    /// only the stored version is rewritten. With nothing saved, the fallback "0.0.0" also marks
    /// the first run and seeds the help, rate, hint, language, color and sound defaults. An equal
    /// or newer saved version changes nothing.
    /// </summary>
    void InitDataCheck()
    {
        // Check for app updates
        var storedAppVersion = new Version(PlayerPrefs.GetString(keyAppVersion, "0.0.0"));
        var currentAppVersion = new Version(Application.version);

        if (storedAppVersion.CompareTo(currentAppVersion) < 0)
        {
            if (storedAppVersion.ToString() == "0.0.0")
            {
                Debug.Log("APP RESET");
                flagFirstRun = true;

                PlayerPrefs.SetInt(keyDataFlagHelp, 0);
                PlayerPrefs.SetInt(keyDataFlagRate, 0);
                // GetComponent needs a LogicController on the same GameObject, or this line
                // throws.
                PlayerPrefs.SetInt(keyDataTotalHints, GetComponent<LogicController>().installHints);

                PlayerPrefs.SetString(keySettingLanguage, I2.Loc.LocalizationManager.CurrentLanguageCode);
                PlayerPrefs.SetInt(keySettingColor, GetComponent<LogicController>().defaultColor);
                PlayerPrefs.SetInt(keySettingVibration, 1);
                PlayerPrefs.SetInt(keySettingSfx, 1);
                PlayerPrefs.SetInt(keySettingMusic, 1);
            }

            PlayerPrefs.SetString(keyAppVersion, currentAppVersion.ToString());
            PlayerPrefs.Save();
        }
    }


    // GLOBAL DATA SERVICE ############################################

    public bool GetFlagFirstRun()
    {
        return (flagFirstRun);
    }


    public int GetDataTotalLevels()
    {
        return (dataTotalLevels);
    }


    public int GetDataLevelsUnlocked()
    {
        return (dataLevelsUnlocked);
    }


    /// <summary>
    /// Flags are stored as ints: any value above 0 reads as true, and an unset key reads as false.
    /// </summary>
    public bool GetDataFlagHelp()
    {
        return (PlayerPrefs.GetInt(keyDataFlagHelp, 0) > 0);
    }


    public bool GetDataFlagRate()
    {
        return (PlayerPrefs.GetInt(keyDataFlagRate, 0) > 0);
    }


    public string GetDataRateResponse()
    {
        return (PlayerPrefs.GetString(keyDataRateResponse, "unknown"));
    }


    public int GetDataRateLeftLevels()
    {
        return (PlayerPrefs.GetInt(keyDataRateLeftLevels, 111111));
    }


    public float GetDataRateLeftTime()
    {
        return (PlayerPrefs.GetFloat(keyDataRateLeftTime, 111111));
    }


    public int GetDataRateCurrentDislikes()
    {
        return (PlayerPrefs.GetInt(keyDataRateCurrentDislikes, 0));
    }


    public int GetDataRateCurrentRateMsgs()
    {
        return (PlayerPrefs.GetInt(keyDataRateCurrentRateMsgs, 0));
    }


    public int GetDataTotalHints()
    {
        return (PlayerPrefs.GetInt(keyDataTotalHints, 0));
    }


    public void SaveDataFlagHelp(bool value)
    {
        PlayerPrefs.SetInt(keyDataFlagHelp, value ? 1 : 0);
        PlayerPrefs.Save();
    }


    public void SaveDataRateResponse(string value)
    {
        PlayerPrefs.SetString(keyDataRateResponse, value);
        PlayerPrefs.Save();
    }


    public void SaveDataFlagRate(bool value)
    {
        PlayerPrefs.SetInt(keyDataFlagRate, value ? 1 : 0);
        PlayerPrefs.Save();
    }


    public void SaveDataRateLeft(int levels, float time)
    {
        PlayerPrefs.SetInt(keyDataRateLeftLevels, levels);
        PlayerPrefs.SetFloat(keyDataRateLeftTime, time);
        PlayerPrefs.Save();
    }    


    public void SaveDataCurrentDislikes(int value)
    {
        PlayerPrefs.SetInt(keyDataRateCurrentDislikes, value);
        PlayerPrefs.Save();
    }


    public void SaveDataRateCurrentRateMsgs(int value)
    {
        PlayerPrefs.SetInt(keyDataRateCurrentRateMsgs, value);
        PlayerPrefs.Save();
    }


    public void SaveDataTotalHints(int value)
    {
        PlayerPrefs.SetInt(keyDataTotalHints, value);
        PlayerPrefs.Save();
    }


    // GRID SERVICE ############################################

    public void SaveGameResult(int id, bool unlocked, Results resultLives, Results resultTime, Results resultHints, bool resultPrize, int resultReward)
    {
        // Each field is written only when it carries a value, so a call with zero results or false
        // flags keeps earlier saved entries and never relocks a level or clears a prize. The
        // in-memory grid is not touched here, and UpdateLevelsGridData changes it separately.
        if (unlocked)
            PlayerPrefs.SetInt(prefixLevelUnlocked     + id, 1);
        if (resultLives != 0)
            PlayerPrefs.SetInt(prefixLevelResultLives  + id, (int)resultLives);
        if (resultTime != 0)
            PlayerPrefs.SetInt(prefixLevelResultTime   + id, (int)resultTime);
        if (resultHints != 0)
            PlayerPrefs.SetInt(prefixLevelResultHints  + id, (int)resultHints);
        if (resultPrize)
            PlayerPrefs.SetInt(prefixLevelPrize        + id, 1);
        // The hint total key is set to resultReward as given, replacing the stored total. A reward
        // of 0 or below leaves it unchanged.
        if (resultReward > 0)
            PlayerPrefs.SetInt(keyDataTotalHints, resultReward);

        PlayerPrefs.Save();
    }


    /// <summary>
    /// Deletes the five per-level keys for ids 1 through dataTotalLevels and zeroes the unlocked
    /// count. It leaves dataLevelsGrid unchanged and calls no PlayerPrefs.Save, so
    /// LoadLevelsGridData must run to rebuild the grid from the now empty keys.
    /// </summary>
    public void ResetGameResults()
    {
        dataLevelsUnlocked = 0;

        for (var i = 1; i <= dataTotalLevels; i++)
        {
            PlayerPrefs.DeleteKey(prefixLevelUnlocked    + i);
            PlayerPrefs.DeleteKey(prefixLevelPrize       + i);
            PlayerPrefs.DeleteKey(prefixLevelResultLives + i);
            PlayerPrefs.DeleteKey(prefixLevelResultTime  + i);
            PlayerPrefs.DeleteKey(prefixLevelResultHints + i);
        }
    }


    public void LoadLevelsGridData()
    {
        // Index i - 1 holds level i. For example, level 3 unlocked with a prize and level 4 locked
        // give grid[2] = 2 and grid[3] = 0.
        dataLevelsGrid = new int[dataTotalLevels];

        // If it's locked assign 0, if it's unlocked or prizeable assign 1, if it has a prize assign 2
        for (var i = 1; i <= dataTotalLevels; i++)
        {
            var levelStatusUnlocked = PlayerPrefs.GetInt(prefixLevelUnlocked + i, 0)     > 0;
            var levelStatusPrize    = PlayerPrefs.GetInt(prefixLevelPrize    + i, 0)     > 0;

            if (levelStatusUnlocked == true)
            {
                dataLevelsGrid[i - 1] = levelStatusPrize ? 2 : 1;
                // Adds to the current count, so a correct total needs dataLevelsUnlocked to be 0
                // before the load, as it is after Awake or ResetGameResults.
                dataLevelsUnlocked++;
            }
            else
                dataLevelsGrid[i - 1] = 0;
        }
    }


    public int[] GetLevelsGridData()
    {
        // Returns the array itself, so any change a caller makes shows up here too.
        return (dataLevelsGrid);
    }


    /// <summary>
    /// Changes only the in-memory grid: the saved keys and dataLevelsUnlocked stay as they are. The
    /// id must lie in 1..dataTotalLevels or the index throws.
    /// </summary>
    public void UpdateLevelsGridData(int id, int value)
    {
        // Grid id's go from 1 up, while the internal array id's go from 0 up!
        dataLevelsGrid[id - 1] = value;
    }


    /// <summary>
    /// Scans from..to for the first locked level, then falls back to 1..from-1. Levels after to are
    /// never checked, and a result of 0 means no locked level was found. With grid [1,1,0,1,0],
    /// from 4 and to 5 returns 5, while from 4 and to 4 finds nothing in range and then returns 3.
    /// Both bounds must lie within 1..dataTotalLevels.
    /// </summary>
    public int GetLowestLockedId(int from, int to)
    {
        var returnId = 0;

        for (var i = from; i <= to; i++)
        {
            if (dataLevelsGrid[i - 1] == 0)
            {
                returnId = i;
                break;
            }
        }

        // If all levels in range are unlocked, return lowest id in grid data that it is locked
        if (returnId == 0)
        {
            for (var i = 1; i < from; i++)
            {
                if (dataLevelsGrid[i - 1] == 0)
                {
                    returnId = i;
                    break;
                }
            }
        }

        return (returnId);
    }


    public int GetLowestLockedId()
    {
        // With the full range the fallback loop has nothing to scan, so the result is the first
        // locked level overall, or 0.
        return (GetLowestLockedId(1, dataTotalLevels));
    }


    // XML SERVICE ############################################

    public LevelData GetXMLLevelData(int id)
    {
        // This is for the case in which there are no unlocked levels

        if (id == 0)
            id = 1;

        // Ids are matched as strings, so an attribute "07" would not match 7. First throws when no
        // level matches, and .Value throws when the level lacks id, author, license_url or
        // source_url.
        XElement lvl = xDoc.Descendants("level").First(x => x.Attribute("id").Value == id.ToString());

        // Progress is read from PlayerPrefs with the same id. An unplayed level therefore reads as
        // locked, with results cast from 0 and no prize.
        return new LevelData(int.Parse(lvl.Attribute("id").Value),
                             PlayerPrefs.GetInt(prefixLevelUnlocked          + id, 0) > 0,
                             lvl.Attribute("author").Value,
                             lvl.Attribute("license_url").Value,
                             lvl.Attribute("source_url").Value,
                             (Results)PlayerPrefs.GetInt(prefixLevelResultLives + id, 0),
                             (Results)PlayerPrefs.GetInt(prefixLevelResultTime  + id, 0),
                             (Results)PlayerPrefs.GetInt(prefixLevelResultHints + id, 0),
                             PlayerPrefs.GetInt(prefixLevelPrize                + id, 0) > 0);
    }


    public System.Collections.Generic.List<Vector2> GetXMLLevelDifferences(int id)
    {
        // Difference coordinates from 0,0 to 1,1, with 0,0 on the lower left of the image and 1,1 on the upper right
        System.Collections.Generic.List<Vector2> differenceCoords = new System.Collections.Generic.List<Vector2>();

        // Unlike GetXMLLevelData, this does not map id 0 to 1, so 0 throws like any other id that
        // has no level.
        foreach (var xDifference in xDoc.Descendants("level")
                                        .First(x => x.Attribute("id").Value == id.ToString())
                                        .Descendants("diff"))
        {
            // The XML decimals use a dot whatever the device's culture.
            differenceCoords.Add(new Vector2(float.Parse(xDifference.Attribute("x").Value, System.Globalization.CultureInfo.InvariantCulture),
                                             float.Parse(xDifference.Attribute("y").Value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        return (differenceCoords);
    }


    // SETTINGS SERVICE ############################################

    public string GetSettingLanguage()
    {
        // The "en" fallback only applies if the first-run seeding never happened.
        return (PlayerPrefs.GetString(keySettingLanguage, "en"));
    }


    public int GetSettingColor()
    {
        return (PlayerPrefs.GetInt(keySettingColor, 0));
    }


    public bool GetSettingVibration()
    {
        // Vibration, sound and music read as off when never written, and InitDataCheck sets all
        // three to 1 on first run.
        return (PlayerPrefs.GetInt(keySettingVibration, 0) > 0);
    }


    public bool GetSettingSfx()
    {
        return (PlayerPrefs.GetInt(keySettingSfx, 0) > 0);
    }


    public bool GetSettingMusic()
    {
        return (PlayerPrefs.GetInt(keySettingMusic, 0) > 0);
    }


    public void SaveSettingLanguage()
    {
        // Stores whatever language the localization manager holds right now, so call it after
        // switching language.
        PlayerPrefs.SetString(keySettingLanguage, I2.Loc.LocalizationManager.CurrentLanguageCode);
        PlayerPrefs.Save();
    }


    public void SaveSettingColor(int value)
    {
        PlayerPrefs.SetInt(keySettingColor, value);
        PlayerPrefs.Save();
    }


    public void SaveSettingVibration(bool value)
    {
        PlayerPrefs.SetInt(keySettingVibration, value ? 1 : 0);
        PlayerPrefs.Save();
    }


    public void SaveSettingSfx(bool value)
    {
        PlayerPrefs.SetInt(keySettingSfx, value ? 1 : 0);
        PlayerPrefs.Save();
    }


    public void SaveSettingMusic(bool value)
    {
        PlayerPrefs.SetInt(keySettingMusic, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
