using UnityEngine;

/// <summary>
/// Counts levels played and play time down to the rating prompt, records the player's answers and
/// opens the store page. The countdown is kept by DataController, so it survives restarts.
/// </summary>
public class PromoController : MonoBehaviour {

    //Countdown
    public int rateTriggerLevels = 5;
    public float rateTriggerTime = 900; // in seconds
    public int rateMaxMsgs = 2;

    //Store
    public string storeUrl;

    //var
    private DataController dataController;
    private float rateLastTime;

    //
    void Awake () {
        dataController = GetComponent<DataController>();
    }

    void Start () {
        // DataController answers 111111 until a countdown is stored.
        if (dataController.GetDataRateLeftLevels() == 111111)
        {
            RateCountdownRestart();
        }
    }

    //
    public void ShowFullScreen()
    {
        Screen.fullScreen = true;
    }

    //
    public bool ShouldRate()
    {
        // Play time counts from the previous round's end.
        float playedTime = Time.time - rateLastTime;
        rateLastTime = Time.time;

        if (dataController.GetDataFlagRate())
        {
            return false;
        }

        int leftLevels = dataController.GetDataRateLeftLevels() - 1;
        float leftTime = dataController.GetDataRateLeftTime() - playedTime;
        dataController.SaveDataRateLeft(leftLevels, leftTime);

        return leftLevels <= 0 || leftTime <= 0f;
    }

    //
    public void ModalLikeResponse(bool value)
    {
        dataController.SaveDataRateResponse(value ? "like" : "dislike");

        if (!value)
        {
            dataController.SaveDataCurrentDislikes(dataController.GetDataRateCurrentDislikes() + 1);
            RateCountdownRestart();
        }
    }

    //
    public bool ShouldShowRateModal()
    {
        return dataController.GetDataRateCurrentRateMsgs() < rateMaxMsgs;
    }

    //
    public void RateApp()
    {
        Application.OpenURL(storeUrl);
        dataController.SaveDataFlagRate(true);
    }

    //
    public void ModalRateResponse(bool value)
    {
        if (value)
        {
            RateApp();
        }
        else
        {
            dataController.SaveDataRateCurrentRateMsgs(dataController.GetDataRateCurrentRateMsgs() + 1);
            RateCountdownRestart();
        }
    }

    //
    private void RateCountdownRestart()
    {
        dataController.SaveDataRateLeft(rateTriggerLevels, rateTriggerTime);
    }
}
