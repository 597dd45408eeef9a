/*
 * Holds one level's id, unlock state, credits and best results. The setters only improve stored
 * values: each result keeps the higher Results value, and unlock and prize change only from false
 * to true. Replaying a level therefore never lowers a saved record.
 */
using UnityEngine;

public class LevelData {

    private int levelId;
    private bool levelUnlocked;

    private string creditsAuthor;
    private string creditsLicense;
    private string creditsSource;

    private LogicController.Results resultLives;
    private LogicController.Results resultTime;
    private LogicController.Results resultHints;

    private bool resultPrize;

    public LevelData(int id, bool unlocked, string author, string license, string source,
        LogicController.Results lives, LogicController.Results time, LogicController.Results hints, bool crown)
    {

        levelId = id;
        levelUnlocked = unlocked;

        creditsAuthor = author;
        creditsLicense = license;
        creditsSource = source;

        resultLives = lives;
        resultTime = time;
        resultHints = hints;

        resultPrize = crown;
    }

    //GET
    public int GetLevelId()
    {
        return levelId;
    }

    public bool GetLevelUnlocked()
    {
        return levelUnlocked;
    }

    public string GetCreditsAuthor()
    {
        return creditsAuthor;
    }

    public string GetCreditsLicense()
    {
        return creditsLicense;
    }

    public string GetCreditsSource()
    {
        return creditsSource;
    }

    public LogicController.Results GetResultLives()
    {
        return resultLives;
    }

    public LogicController.Results GetResultTime()
    {
        return resultTime;
    }

    public LogicController.Results GetResultHints()
    {
        return resultHints;
    }

    public bool GetResultPrize()
    {
        return resultPrize;
    }

    //SET
    public void SetLevelUnlocked()
    {
        levelUnlocked = true;
    }

    public void SetResultLives(LogicController.Results result)
    {
        // The comparison uses the enum's underlying order, so an equal or lower result is ignored.
        // The same rule applies to time and hints.
        if (result > resultLives)
        {
            resultLives = result;
        }
    }

    public void SetResultTime(LogicController.Results result)
    {
        if (result > resultTime)
        {
            resultTime = result;
        }
    }

    public void SetResultHints(LogicController.Results result)
    {
        if (result > resultHints)
        {
            resultHints = result;
        }
    }

    public void SetResultPrize(bool result)
    {
        // A later false never clears a crown that was already earned.
        if (resultPrize == false && result == true)
        {
            resultPrize = result;
        }
    }
}
