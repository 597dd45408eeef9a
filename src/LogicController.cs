/*
 * Runs the game's screen flow and its timed find-the-differences round from one component. Button
 * handlers check the takeInput gate and then move between the States values through SwapState,
 * which records the previous screen, fades the UI and cancels any pending Like modal. A round
 * starts in GamePlay, is advanced each frame by GameTick, and ends through GameHit or GameMiss
 * calling GameOver, which schedules the win or lose screen. GameOverWin then grades lives, time
 * and hints into Results values and saves them through dataController. The sibling controllers
 * fetched in Awake, dataSelectedLevel and modalShowLike are shared by nearly every handler.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class LogicController : MonoBehaviour
{
    /// <summary>
    /// Input controller
    /// </summary> 
    public GameInputController gameInputcontroller;

    /// <summary>
    /// Game states
    /// </summary> 
    public enum States { Splash, Main, Settings, Help, Levels, Loading, Game, Pause, Win, Lose };

    /// <summary>
    /// Game results
    /// </summary> 
    public enum Results { Null, Bronze, Silver, Gold };

    /// <summary>
    /// Modal codes
    /// </summary> 
    public enum ModalCodes { Like, Dislike, Rate, Rated, PictureDownloaded };
    /// <summary>
    /// Callback type for the modal's OK and No buttons; SetModal stores one of each, and a null
    /// callback means that button only closes the modal.
    /// </summary>
    private delegate void ModalAction();

    /// <summary>
    /// Control vars
    /// </summary> 
    private AdsController adsController;
    /// <summary>
    /// These controllers are fetched with GetComponent in Awake, so they must sit on the same
    /// GameObject as this component or every call through them fails with a null reference.
    /// </summary>
    private UiController uiController;
    private AudioController audioController;
    private DataController dataController;
    private PromoController promoController;
    /// <summary>
    /// Read from the Android runtime in Awake and only handed out by GetAndroidSDKLevel.
    /// </summary>
    private int androidSdkLevel;
    /// <summary>
    /// SwapState copies the current screen into viewPrevState before switching; StateHelpButtonBack
    /// relies on this to return to Settings or Pause.
    /// </summary>
    private States viewState;
    private States viewPrevState;
    /// <summary>
    /// Every button handler that checks this does nothing while it is false. Inside this class only
    /// Awake sets it true and GameOver clears it, so turning input back on goes through the public
    /// TakeInput(bool).
    /// </summary>
    private bool takeInput;

    /// <summary>
    /// Data vars
    /// </summary> 
    private int dataTotalLevels;
    /// <summary>
    /// Starts from saved data and grows by one each time a level is won for the first time; it
    /// feeds the unlocked/total counter on the levels grid.
    /// </summary>
    private int dataLevelsUnlocked;
    /// <summary>
    /// InitLevelData sets this to 0, and this class passes it unchanged to SaveGameResult and to
    /// the levels grid hint display.
    /// </summary>
    private int dataTotalHints;
    private bool dataSettingVibration;
    /// <summary>
    /// The level that Play, Skip, Loading, Credits and the results code act on; InitLevelData sets
    /// it before anything reads its id, including SetLanguage.
    /// </summary>
    private LevelData dataSelectedLevel; 
    /// <summary>
    /// Set when Play is pressed before help has ever been seen; while true, the help Back button
    /// starts the level instead of returning to Settings or Pause.
    /// </summary>
    private bool flagForcedHelp;
    /// <summary>
    /// Loaded from saved data; false routes the first Play press through the help screens.
    /// </summary>
    private bool flagHelped;

    /// <summary>
    /// Stats vars
    /// </summary> 
    int statsLevelsPlayed;

    /// <summary>
    /// Prefs vars
    /// </summary> 
    [Header("PRIVACY")]
    public string privacyUrl;
    [Header("PREFS")]
    [Range(1f, 2f)]
    public float zoomMultiplier = 1.6f;
    public int installHints = 9;

    [Header("DELAYS")] // Game loop pacing
    public float durationSplash = 3f;
    /// <summary>
    /// Seconds the loading screen shows before the round starts.
    /// </summary>
    public float durationLoading = 1.2f;
    /// <summary>
    /// Seconds between the winning hit or last lost life and the win or lose screen; GameOver adds
    /// the zoom delay when zoom was active.
    /// </summary>
    public float durationGameover = 1f;
    /// <summary>
    /// Seconds GameButtonHint waits after resetting zoom before it shows the hint.
    /// </summary>
    public float durationGamehintZoomDelay = 0.5f;
    public float durationGameoverZoomDelay = 0.5f;

    /// <summary>
    /// Color applied on first run when the saved color id is still 0.
    /// </summary>
    public int firstTimeColor = 22;

    /// <summary>
    /// Game parameters and vars
    /// </summary> 
    public const int gameMaxHits = 5;
    /// <summary>
    /// Also sets the top lives grade, because GameOverWin casts remaining lives to Results: 3 lives
    /// is Gold, 2 Silver, 1 Bronze.
    /// </summary>
    public const int gameMaxLives = 3;
    public const int gameMaxHints = 3;
    /// <summary>
    /// Round length in seconds; the timer counts down from here.
    /// </summary>
    public float gameMaxTime = 120f;
    /// <summary>
    /// Share of the round that must pass before the first time alert. With 120 s and 0.5, GamePlay
    /// puts the first mark at 120 - 60 + 0.3 = 60.3 s remaining.
    /// </summary>
    [Range(0.1f, 0.9f)]
    public float gameMaxTimeMarkA = 0.5f;
    /// <summary>
    /// Seconds after a hint before the hint button is enabled again.
    /// </summary>
    public float gameHintsCd = 1f;

    /// <summary>
    /// True only while a round is live and not paused by a modal; GameTick, GameHit, GameMiss and
    /// GameHint all do nothing without it.
    /// </summary>
    private bool gameRunning;
    private int gameHits;
    private int gameLives;
    private float gameTime;
    private int gameHints;
    private int gameUsedHints;
    /// <summary>
    /// One slot per difference, indexed by difference id minus 1: 0 means not yet found, 1 means
    /// found. GameRestoreUi redraws found differences from it after a pause.
    /// </summary>
    private int[] gameDiffStatus = new int[gameMaxHits];
    /// <summary>
    /// Remaining-time thresholds for the two clock alerts; each alert's flag records that it has
    /// fired, and GameOverWin grades time from these flags.
    /// </summary>
    private float gameTimeFlagAMark;
    private float gameTimeFlagBMark;
    private bool gameTimeFlagA;
    private bool gameTimeFlagB;
    /// <summary>
    /// Grades of the last win; StateWinSet and the save step read them after GameOverWin fills
    /// them.
    /// </summary>
    private Results gameResultLives;
    private Results gameResultTime;
    private Results gameResultHints;
    /// <summary>
    /// True only when all three grades of the last win are Gold.
    /// </summary>
    private bool gameResultPrize;

    /// <summary>
    /// Modal vars
    /// </summary> 
    public bool endlessHints; 
    [Header("TWEAKS")]
    public int defaultColor;

    /// <summary>
    /// Filled by SetModal for the modal on screen and run once by ModalResponse.
    /// </summary>
    private ModalAction modalActionOk;
    private ModalAction modalActionNo;
    /// <summary>
    /// Remembers that a modal paused a running round, so ModalResponse restarts it.
    /// </summary>
    private bool modalGameRunning;
    /// <summary>
    /// Set by GameOver from promoController.ShouldRate. While true, leaving the win or lose screen
    /// goes to Levels, which schedules the Like modal, and the level ad is skipped. SetModalLike
    /// clears it.
    /// </summary>
    private bool modalShowLike;
    private bool modalShowFirstLike;

    /* Core */

    void Awake()
    {
        //Check for main components
        adsController = GetComponent<AdsController>();
        // Awake runs before Start, so these references are ready when Start applies the saved
        // settings.
        uiController = GetComponent<UiController>();
        audioController = GetComponent<AudioController>();
        dataController = GetComponent<DataController>();
        promoController = GetComponent<PromoController>();
        // Asks the Android runtime for the OS API level.
        SetAndroidSDKLevel();

        //Init MVC states
        viewState = States.Splash;
        // Both states begin at Splash, so the first SwapState records Splash as the previous
        // screen.
        viewPrevState = States.Splash;
        takeInput = true;
    }

    void Start()
    {
        // Must run before SetLanguage, which reads dataSelectedLevel's id.
        InitLevelData();
        // Stops the device screen from dimming or sleeping while the game is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //language
        SetLanguage(dataController.GetSettingLanguage(), false);

        //ui color
        SetColor(dataController.GetSettingColor(), false); 
        //settings vibration
        SetVibration(dataController.GetSettingVibration(), false);
        //sfx state
        SetSfx(dataController.GetSettingSfx(), false);
        //music state
        SetMusic(dataController.GetSettingMusic(), false);
        //Check first run
        if (dataController.GetFlagFirstRun() && dataController.GetSettingColor() == 0) {
            // On first run with the default color id 0, the UI gets firstTimeColor on top of the
            // color that SetColor applied above.
            uiController.StateSettingsApplyColor(firstTimeColor);
        }

        SetStateSplash();
    }

    void Update()
    {
        //In game events
        if (viewState == States.Game && gameRunning)
        {
            // The timer advances only on the Game screen with a live round, so the Pause screen
            // and modals freeze it without touching the round's values.
            GameTick();

            //Debug cheats
            if (Input.GetKeyDown(KeyCode.Q))
            {
                // Keyboard shortcuts during a round: Q marks the next unfound difference as found,
                // W shows a random hint without using one up, and E costs a life.
                GameHitCheat();
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                GameHintTest();
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                GameMiss();
            }
        }
    }

    void SetAndroidSDKLevel()
    {
        // Reads the static int field SDK_INT of android.os.Build.VERSION through JNI; "I" is the
        // JNI signature for int.
        System.IntPtr buildVersionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
        System.IntPtr sdkIntField = AndroidJNI.GetStaticFieldID(buildVersionClass, "SDK_INT", "I");
        androidSdkLevel = AndroidJNI.GetStaticIntField(buildVersionClass, sdkIntField);
    }
    public int GetAndroidSDKLevel()
    {
        return androidSdkLevel;
    }

    public void TakeDebugScreenshot()
    {
        // Saves a PNG of the current screen under a name built from ShotSize's base name plus
        // ".png", then logs the size and the name.
        ShotSize shotSize = new ShotSize(Screen.width, Screen.height);
        string fileName = shotSize.GetFileNameBase() + ".png";
        ScreenCapture.CaptureScreenshot(fileName);
        SSHDebug.Log("Screenshot " + shotSize + " saved as " + fileName);
    }

    /* Data */

    void InitLevelData()
    {
        //Get levels data set up
        dataTotalLevels = dataController.GetDataTotalLevels();
        // The default selection is the lowest locked level; hint total restarts at 0 and the help
        // flag comes from saved data.
        dataLevelsUnlocked = dataController.GetDataLevelsUnlocked();
        dataTotalHints = 0;
        dataSelectedLevel = dataController.GetXMLLevelData(dataController.GetLowestLockedId());
        flagHelped = dataController.GetDataFlagHelp(); 

        //Set the levels grid according to previous results
        uiController.StateLevelsUpdateTotal(dataLevelsUnlocked, dataTotalLevels);
        // The grid must be populated before a slot can be selected in it.
        uiController.StateLevelsPopulateGrid(dataTotalLevels);
        uiController.StateLevelsSelectSlot(dataSelectedLevel);
    }

    /* Core */

    void QuitGame()
    {
        Application.Quit();
    }

    public bool TakeInput()
    {
        return takeInput;
    }

    public void TakeInput(bool v)
    {
        takeInput = v;
    }

    private void SwapState(States newState)
    {
        // Records the outgoing screen before switching, then cancels any pending Like modal so it
        // cannot open on the new screen.
        viewPrevState = viewState;
        viewState = newState;

        uiController.SwapViewFading(viewState, viewPrevState);

        CancelModalInvokes();
    }

    /* Level */
    private int GetNextLevelId() //level variable jumps if user skips a level so I made this custom output
    {
        // Asks dataController for the lowest locked id starting one past the current level and
        // bounded by dataTotalLevels. A result of 0 falls back to the plain next id: on level 4, a
        // 0 gives 5.
        var candidate = dataController.GetLowestLockedId(dataSelectedLevel.GetLevelId() + 1, dataTotalLevels);
        if (candidate == 0) { candidate = dataSelectedLevel.GetLevelId() + 1; }
        return candidate;
    }

    /* Settings */

    private void SetLanguage(string lang, bool save)
    {
        // Only es, ru, de, fr and pt are passed through; any other value, including null, selects
        // en-US.
        switch (lang)
        {
            case "es":
                LocalizationManager.CurrentLanguageCode = "es";
                break;
            case "ru":
                LocalizationManager.CurrentLanguageCode = "ru";
                break;
            case "de":
                LocalizationManager.CurrentLanguageCode = "de";
                break;
            case "fr":
                LocalizationManager.CurrentLanguageCode = "fr";
                break;
            case "pt":
                LocalizationManager.CurrentLanguageCode = "pt";
                break;
            default:
                LocalizationManager.CurrentLanguageCode = "en-US";
                break;
        }

        // Passes the current level id to the UI, so dataSelectedLevel must already be set.
        uiController.StateSettingsUpdateLang(dataSelectedLevel.GetLevelId());

        if (save == true)
        {
            dataController.SaveSettingLanguage();
        }
    }

    private void SetColor(int id, bool save)
    {
        // Start calls these setters with save false to apply stored values without writing them
        // back; the settings buttons pass true.
        uiController.StateSettingsSelectColor(id);

        if (save == true)
        {
            dataController.SaveSettingColor(id);
        }
    }

    private void SetVibration(bool value, bool save)
    {
        //Set value and UI
        dataSettingVibration = value;
        uiController.StateSettingsSetButtonVibration(value);

        if (save == true)
        {
            dataController.SaveSettingVibration(value);
        }
    }

    private void SetSfx(bool value, bool save)
    {
        //Set value and UI
        audioController.SetSfx(value);
        uiController.StateSettingsSetButtonSfx(value);

        if (save == true)
        {
            dataController.SaveSettingSfx(value);
        }
    }

    private void SetMusic(bool value, bool save)
    {
        //Set value and UI
        audioController.SetMusic(value);
        uiController.StateSettingsSetButtonMusic(value);

        if (save == true)
        {
            dataController.SaveSettingMusic(value);
        }
    }

    /* Splash */

    private void SetStateSplash()
    {
        //Set MVC state logic vars
        viewPrevState = States.Splash;
        // Sets both states directly instead of calling SwapState, so there is no outgoing view to
        // fade and no modal to cancel.
        viewState = States.Splash;
        //Set "loading" view -> Fading ToggleView() handles this as splash and first view
        uiController.ToggleViewFading(true, viewState);

        //Player view
        Invoke("SetStateMainFromSplash", durationSplash);
    }

    /* Main */

    private void StateMainReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateMainResetView();
    }

    public void SetStateMain()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SwapState(States.Main);
            StateMainReset();
        }
    }

    public void SetStateMainFromSplash()
    {
        // Called by Invoke rather than a button, so it skips the input gate and the click sound;
        // it shows the promo full-screen view before the main menu.
        promoController.ShowFullScreen();
        SwapState(States.Main);
    }

    public void StateMainButtonQuit()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // Opens the quit confirmation; only the confirm button actually quits.
            uiController.ToggleStateMainQuit(true);
        }
    }

    public void StateMainButtonQuitConfirm()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            QuitGame();
        }
    }

    public void StateMainButtonQuitCancel()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.ToggleStateMainQuit(false);
        }
    }

    public void PrivacyButtonOpenURL()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // Opens privacyUrl as set on the component in the inspector.
            Application.OpenURL(privacyUrl);
        }
    }

    /* Settings */

    private void StateSettingsReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateSettingsResetView(dataController.GetSettingColor());
    }

    public void SetStateSettings()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SwapState(States.Settings);
            // The settings view is rebuilt with the saved color id.
            StateSettingsReset();
        }
    }

    public void StateSettingsButtonLanguage(string lang)
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SetLanguage(lang, true);
        }
    }

    public void StateSettingsButtonColor(int id)
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SetColor(id, true);
        }
    }

    public void StateSettingsButtonVibration()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();

            // Flips the stored vibration setting and saves the new value.
            if (dataSettingVibration == true)
            {
                SetVibration(false, true);
            }
            else
            {
                SetVibration(true, true);
            }
        }
    }

    public void StateSettingsButtonSfx()
    {
        if (takeInput == true)
        {
            //This inverse SFX function is for the reason that sounds are played when something is activated, but when one is turning it off
            //  -that effect doesn't make sense and has to be played inversly.
            audioController.PlayButtonSfxInverse();

            // Toggles from the audio controller's current state rather than a copy kept here.
            if (audioController.IsSfxEnabled() == true)
            {
                SetSfx(false, true);
            }
            else
            {
                SetSfx(true, true);
            }
        }
    }

    public void StateSettingsButtonMusic()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();

            if (audioController.IsMusicEnabled() == true)
            {
                SetMusic(false, true);
            }
            else
            {
                SetMusic(true, true);
            }
        }
    }

    public void StateSettingsButtonReset()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // Reset needs a second confirmation before data is wiped.
            uiController.StateSettingsShowGroupResetConfirm();
        }
    }

    public void StateSettingsButtonResetConfirmOk()
    {
        if (takeInput == true)
        {
            //Take over
            audioController.PlayButtonSfx();
            uiController.StateSettingsShowGroupResetConfirmed();

            //Reset game data and levels data
            dataController.ResetGameResults();
            dataController.LoadLevelsGridData();

            //Reset level grid to reflect data
            uiController.StateLevelsDepopulateGrid();
            dataLevelsUnlocked = 0;
            Invoke("InitLevelData", 0.0001f);
        }
    }

    public void StateSettingsButtonResetConfirmNo()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateSettingsShowGroupReset();
        }
    }

    /* Help */

    private void StateHelpReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateHelpResetView(flagForcedHelp);
    }

    public void SetStateHelp()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SwapState(States.Help);
            StateHelpReset();
        }
    }

    public void StateHelpButtonBack()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();

            // In a forced walkthrough, Back starts the selected level; the help flag was already
            // saved when Play was pressed, and flagHelped is set here so the next Play skips help.
            if (flagForcedHelp == true)
            {
                flagHelped = true; //Needs say this because it'll check it later. The logic could be refactored
                flagForcedHelp = false;
                SetStateLoadingDirectly();
            }
            else
            {
                // Any other previous screen, such as Pause, leads to Pause.
                if (viewPrevState == States.Settings) { SetStateSettings(); } else { SetStatePause(); }
            }
        }
    }
    public void StateHelpButtonPager(bool direction)
    {
        if (takeInput == true)
        {
            // The UI reports the pager result: 1 plays the click sound, 2 runs the Back logic, and
            // any other value does nothing here.
            int res = uiController.StateHelpPager(direction, flagForcedHelp);

            if (res == 1) { audioController.PlayButtonSfx(); }
            if (res == 2) { StateHelpButtonBack(); }
        }
    }

    /* Levels */

    private void StateLevelsReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateLevelsResetView(dataSelectedLevel.GetLevelId());
    }

    public void SetStateLevels()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SwapState(States.Levels);
            StateLevelsReset();
        }
    }

    public void SetStateLevelsDirectly()
    {
        // Skips the input gate and click sound. SwapState first cancels any earlier pending Like
        // modal, then a new one is scheduled 0.6 s out when modalShowLike is set.
        SwapState(States.Levels);
        StateLevelsReset();

        if (modalShowLike == true) { Invoke("SetModalLike", 0.6f); }
    }

    public void StateLevelsButtonPlay()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // On the first Play the help flag is saved right away, so closing the game during help
            // still counts as helped.
            if (!flagHelped)
            {
                dataController.SaveDataFlagHelp(true);
                flagForcedHelp = true;
                SetStateHelp();
            }
            else
            {
                SetStateLoadingDirectly();
            }
        }
    }

    public void StateLevelsButtonSlot(int slot)
    {
        if (takeInput == true)
        {
            // Tapping the slot that is already selected does nothing, including no sound.
            if (slot != dataSelectedLevel.GetLevelId())
            {
                audioController.PlayButtonSfx();
                dataSelectedLevel = dataController.GetXMLLevelData(slot);
                uiController.StateLevelsSelectSlot(dataSelectedLevel);
            }
        }
    }

    public void StateLevelsButtonCredits()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateLevelsToggleCredits(true);
        }
    }

    public void StateLevelsButtonCreditsClose()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateLevelsToggleCredits(false);
        }
    }

    /* Loading */

    public void SetStateLoadingDirectly()
    {
        // Swaps to Loading, schedules the round to start after durationLoading, and prepares ads
        // and the level UI meanwhile.
        SwapState(States.Loading);

        //Player view
        Invoke("SetStateGameFromLoading", durationLoading);

        //Load viewState controller with variables, etc.
        StateLoadingLoad();
    }

    private void StateLoadingLoad()
    {
        // Banner request, level-ad check and level-ad request are all made during loading, before
        // the round starts.
        adsController.AdBannerRequest();
        adsController.AdLevelCheck();
        adsController.AdLevelRequest();

        // Builds the round UI for the selected level id and shows a loading tip.
        uiController.GameSetUi(dataSelectedLevel.GetLevelId());
        uiController.StateLoadingTips();
    }

    public void SetStateGameFromLoading()
    {
        // GamePlay resets all round values, so every entry from Loading starts a fresh round.
        SwapState(States.Game);

        GamePlay();

        adsController.AdBannerShow();
    }

    /// <summary>
    /// Round values are left as they were; the UI is redrawn from gameDiffStatus, and the timer
    /// resumes because viewState is Game again.
    /// </summary>
    private void SetStateGameFromPause()
    {        
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            SwapState(States.Game);

            //Load viewState controller with variables, etc.
            uiController.GameRestoreUi(gameDiffStatus);

            adsController.AdBannerShow();
        }
    }

    /* Pause */

    private void StatePauseReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StatePauseResetView();
    }

    public void SetStatePause()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // gameRunning stays true here; the timer stops only because Update checks viewState.
            SwapState(States.Pause);

            //Load viewState controller with variables, etc.
            uiController.StateGameStopView();
            StatePauseReset();

            adsController.AdBannerHide();
        }
    }

    public void StatePauseButtonBack()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.ToggleStatePauseQuit(true);
        }
    }

    public void StatePauseButtonResume()
    { 
        // The input gate and click sound are handled by SetStateGameFromPause.
        SetStateGameFromPause();
    }

    public void StatePauseButtonCancel()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.ToggleStatePauseQuit(false);
        }
    }

    public void StatePauseButtonConfirm()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // Leaves the round for the level grid and destroys the banner.
            SetStateLevelsDirectly();
            adsController.AdBannerDestroy();
        }
    }

    /* Win */

    private void StateWinReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateWinResetView();
    }

    /// <summary>
    /// Sets the states by hand instead of SwapState, so pending modal invokes are not cancelled and
    /// the fade is driven by the call below.
    /// </summary>
    private void SetStateWin()
    {
        viewPrevState = viewState;
        viewState = States.Win;

        uiController.StateGameStopView();

        // The fade calls StateWinSet by its name string on this component, so that method's name
        // must stay matched to this string.
        uiController.ToggleViewFading(false, States.Game, this, "StateWinSet");

        StateWinReset();
    }

    private void StateWinSet()
    {
        uiController.ToggleView(true, States.Win);
        //This here lets me know when the player has beaten the last level so can see the special icon
        uiController.StateWinPlayView(dataSelectedLevel.GetLevelId() == dataTotalLevels, gameResultPrize);
        adsController.AdBannerDestroy();
    }

    public void StateWinButtonBack()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateWinStopView(); 
            SetStateLevelsDirectly();
        }
    }

    /// <summary>
    /// Moves to the next level unless the last one was just won; on the last level, Play replays
    /// it. With a Like modal due, it goes to Levels instead and skips the level ad.
    /// </summary>
    public void StateWinButtonPlay()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateWinStopView();
            if (dataSelectedLevel.GetLevelId() < dataTotalLevels)
            {
                dataSelectedLevel = dataController.GetXMLLevelData(GetNextLevelId());
                uiController.StateLevelsSelectSlot(dataSelectedLevel);
            }
            if (modalShowLike == false) 
            {
                adsController.AdLevelShow(); //Prevent adLevel from showing when modalLike is opening
                SetStateLoadingDirectly();
            }
            else
            {
                SetStateLevelsDirectly();
            }
        }
    }

    /* Lose */
    private void StateLoseReset()
    {
        //Load viewState controller with variables, etc.
        uiController.StateLoseResetView();
    }

    /// <summary>
    /// Same pattern as SetStateWin: manual state change, then a fade that calls StateLosePlay by
    /// its name.
    /// </summary>
    private void SetStateLose()
    {
        viewPrevState = viewState;
        viewState = States.Lose;

        uiController.StateGameStopView();

        uiController.ToggleViewFading(false, States.Game, this, "StateLosePlay");

        StateLoseReset();
    }

    private void StateLosePlay()
    {
        uiController.ToggleView(true, States.Lose);
        // The lose view is told whether this is the last level.
        uiController.StateLosePlayView(dataSelectedLevel.GetLevelId() == dataTotalLevels);
        adsController.AdBannerDestroy();
    }


    /// <summary>
    /// Replays the same level, or goes to Levels when the Like modal is due.
    /// </summary>
    public void StateLoseButtonRetry()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateLoseStopView();
            if (!modalShowLike)
            {
                adsController.AdLevelShow();
                SetStateLoadingDirectly();
            }
            else
            {
                SetStateLevelsDirectly();
            }
        }
    }

    public void StateLoseButtonBack()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateLoseStopView();
            SetStateLevelsDirectly();
        }
    }

    /// <summary>
    /// Skips forward like the win screen's Play, without marking the level as won.
    /// </summary>
    public void StateLoseButtonSkip()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            uiController.StateLoseStopView();
            if (dataSelectedLevel.GetLevelId() < dataTotalLevels)
            {
                dataSelectedLevel = dataController.GetXMLLevelData(GetNextLevelId());
                uiController.StateLevelsSelectSlot(dataSelectedLevel);
            }
            if (!modalShowLike) 
            {
                adsController.AdLevelShow();
                SetStateLoadingDirectly();
            }
            else
            {
                SetStateLevelsDirectly();
            }
        }
    }

    /**
        Modal
    **/

    private void SetModal(ModalCodes code)
    {
        // Clears the previous callbacks so a modal without buttons of its own cannot run stale
        // ones. A live round is paused by clearing gameRunning and noting it in modalGameRunning.
        string modalMsg = null;
        bool modalOverButton = false;

        modalActionOk = null;
        modalActionNo = null;

        if (viewState == States.Game && gameRunning)
        {
            modalGameRunning = true;
            gameRunning = false;
        }

        switch (code)
        {
            case ModalCodes.Like:
            {
                // Only Like and Rate set callbacks and modalOverButton; Dislike, Rated and
                // PictureDownloaded are messages that only close.
                modalMsg = ScriptLocalization.modal_msg_1;
                modalActionOk = ModalActionLikeOk;
                modalActionNo = ModalActionLikeNo;
                modalOverButton = true;
                break;
            }
            case ModalCodes.Dislike:
            {
                modalMsg = ScriptLocalization.modal_msg_2;
                modalOverButton = false;
                break;
            }
            case ModalCodes.Rate:
            {
                // The Rate message gets five stars appended after a blank line.
                modalMsg = ScriptLocalization.modal_msg_3 + "\n\n★★★★★";
                modalActionOk = ModalActionRateOk;
                modalActionNo = ModalActionRateNo;
                modalOverButton = true;
                break;
            }
            case ModalCodes.Rated:
            {
                modalMsg = ScriptLocalization.modal_msg_4;
                modalOverButton = false;
                break;
            }
            case ModalCodes.PictureDownloaded:
            {
                modalMsg = ScriptLocalization.modal_msg_5;
                modalOverButton = false;
                break;
            }
        }
        uiController.ModalShow(modalMsg, modalOverButton);
    }

    public void ModalResponse(bool response)
    {
        // The round resumes only if the game screen is still showing; a modal that paused it is
        // remembered until this response.
        if (viewState == States.Game && modalGameRunning)
        {
            modalGameRunning = false;
            gameRunning = true;
        }

        // The modal hides before the callback runs, so a follow-up modal it opens stays shown.
        uiController.ModalHide();
        if (response == true)
        {
            if (modalActionOk != null) { modalActionOk(); }
        }
        else
        {
            if (modalActionNo != null) { modalActionNo(); }
        }
    }

    private void CancelModalInvokes()
    {
        // Once SetModalLike has run the flag is false, so only a still-pending Like modal is
        // cancelled.
        if (modalShowLike) CancelInvoke("SetModalLike");
    }

    private void SetModalLike()
    {
        // The flag is cleared before showing, so the Like modal appears once per GameOver that
        // requested it.
        modalShowLike = false;
        SetModal(ModalCodes.Like);
    }

    private void ModalActionLikeOk()
    {
        promoController.ModalLikeResponse(true);

        // A Like answer leads either to the Rate modal or straight to rating the app, depending on
        // promoController.
        if (promoController.ShouldShowRateModal())
        {
            SetModal(ModalCodes.Rate);
        }
        else
        {
            promoController.RateApp();
        }
    }

    private void ModalActionLikeNo()
    {
        promoController.ModalLikeResponse(false);
        // A No answer is passed on to promoController and followed by the Dislike message.
        SetModal(ModalCodes.Dislike);
    }

    private void SetModalRate()
    {
        SetModal(ModalCodes.Rate);
    }

    private void ModalActionRateOk()
    {
        // Accepting rate is passed on to promoController and followed by the Rated message.
        promoController.ModalRateResponse(true);
        SetModal(ModalCodes.Rated);
    }

    private void ModalActionRateNo()
    {
        promoController.ModalRateResponse(false);
    }

    /* Credits */

    public void CreditsButtonDownloadIMG()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();

            // The size and format given here are replaced by LoadImage. The picture is saved as a PNG
            // file in the persistent data path before the texture is destroyed.
            Texture2D texture2D = new Texture2D(UiController.GAME_PICTURE_WIDTH, UiController.GAME_PICTURE_HEIGHT, TextureFormat.RGB24, false);
            // Loads the text asset "level_<id>_b" from Resources and decodes its bytes; for level
            // 7 this reads "level_7_b" and writes "level_7.png".
            texture2D.LoadImage(Resources.Load<TextAsset>("level_" + dataSelectedLevel.GetLevelId() + "_b").bytes);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "level_" + dataSelectedLevel.GetLevelId() + ".png"), texture2D.EncodeToPNG());
            Destroy(texture2D);
            SetModal(ModalCodes.PictureDownloaded);
        }
    }

    public void CreditsButtonOpenLicenseURL()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            // The license and source URLs come from the selected level's data.
            Application.OpenURL(dataSelectedLevel.GetCreditsLicense());
        }
    }

    public void CreditsButtonOpenSourceURL()
    {
        if (takeInput == true)
        {
            audioController.PlayButtonSfx();
            Application.OpenURL(dataSelectedLevel.GetCreditsSource());
        }
    }

    /*
     *  Game
     */
    
    public bool IsGameRunning() { return gameRunning; }

    /*
     * Gameplay core 
     */

    private void GamePlay()
    {
        //Check vars
        gameRunning = true;

        //Reset diffs
        for (int i = 0; i < gameDiffStatus.Length; i++) { gameDiffStatus[i] = 0; }
        //Reset vars
        gameHits = 0;
        // Every round starts with all lives, the full time and all hints, and no hints used.
        gameLives = gameMaxLives;       
        gameTime = gameMaxTime;
        gameHints = gameMaxHints;
        gameUsedHints = 0;

        //Reset timer marks
        gameTimeFlagAMark = (gameMaxTime - (gameMaxTime * gameMaxTimeMarkA)) + 0.3f;
        // The second alert fires with 0.3 s left; both flags start unfired.
        gameTimeFlagBMark = 0.3f;
        gameTimeFlagA = false;
        gameTimeFlagB = false;

        //Reset UI
        uiController.GameResetUiDiffs();
        // The hint counter display shows the full count again.
        uiController.GameUpdateHints(gameHints);
    }

    /// <summary>
    /// While time remains, subtracts the frame's delta and sends the remaining fraction to the UI;
    /// Mathf.Lerp clamps it to 0..1. The second alert is only checked after the first has fired, so
    /// they fire in order and once each per round. At 0 or below nothing here changes.
    /// </summary>
    private void GameTick()
    {
        //No time has passed
        if (gameTime > 0)
        {
            //Keep counting
            gameTime = gameTime - Time.deltaTime;

            //Update UI
            uiController.GameUpdateTimeFill(Mathf.Lerp(0.0f, 1f, gameTime / gameMaxTime));

            //2 time alert marks
            if (!gameTimeFlagA)
            {
                if (gameTime <= gameTimeFlagAMark)
                {
                    //Set flag
                    gameTimeFlagA = true;
                    //SFX & UI
                    audioController.PlaySfxClock();
                    uiController.GameTiltTime();
                }
            }
            else
            {
                if (!gameTimeFlagB)
                {
                    if (gameTime <= gameTimeFlagBMark)
                    {
                        //Set flag
                        gameTimeFlagB = true;
                        //SFX & UI
                        audioController.PlaySfxClock();
                        uiController.GameTiltTime();
                    }
                }
            }
        }
    }

    //This is for testing purposes and will show a random diff
    public void GameHintTest()
    {
        // Builds the 1-based ids of unfound differences and shows one at random; it uses no hint
        // and ignores the input gate.
        List<int> diffs = new List<int>();

        audioController.PlaySfxHint();
        gameInputcontroller.ResetZoom();

        for (int i = 0; i < gameDiffStatus.Length; i++) { if (gameDiffStatus[i] == 0) { diffs.Add(i + 1); } }
        // Random.Range with ints excludes the upper bound, so any list index can be picked.
        uiController.GameShowHints(diffs[UnityEngine.Random.Range(0, diffs.Count)]);
    }

    public void GameButtonHint() //delay for zoom calculation
    {
        // The button is disabled first; GameHint or GameHintsCooldown decides whether it comes
        // back.
        uiController.GameToggleHintsButton(false);

        if (uiController.GameIsZoomActive())
        {
            gameInputcontroller.ResetZoom();
            // Invoke by name string: the delay lets the zoom reset finish before the hint is
            // placed.
            Invoke("GameHint", durationGamehintZoomDelay);
        }
        else
        {
            //If zoom is not active, event is called right away
            GameHint();
        }
    }

    private void GameHint()
    {
        if (takeInput == true)
        {
            if (gameRunning == true)
            {
                // With endlessHints the count still decrements, so it goes below zero and the UI
                // is handed negative values.
                if (gameHints > 0 || endlessHints == true)
                {
                    gameHints--;
                    gameUsedHints++; //Stats only, as user has consumed a hint and it's being removed.
                    audioController.PlaySfxHint();

                    //Update UI
                    uiController.GameUpdateHints(gameHints);

                    List<int> diffs = new List<int>();

                    for (int i = 0; i < gameDiffStatus.Length; i++) { if (gameDiffStatus[i] == 0) { diffs.Add(i + 1); } }
                    // Picks a random unfound difference id (1-based) for the UI to point at.
                    uiController.GameShowHints(diffs[UnityEngine.Random.Range(0, diffs.Count)]);

                    // If no hints remain, the button stays disabled from GameButtonHint; it also
                    // stays disabled when this method's checks fail.
                    if (gameHints > 0 || endlessHints == true)
                    {
                        Invoke("GameHintsCooldown", gameHintsCd);
                    }
                }
            }
        }
    }

    private void GameHintsCooldown()
    {
        // Called by Invoke after gameHintsCd seconds.
        uiController.GameToggleHintsButton(true);
    }

    public void GameHit(int id)
    {
        if (takeInput == true)
        {
            if (gameRunning == true)
            {
                //Update diff status
                gameDiffStatus[id - 1] = 1;

                //Update hits
                gameHits++;

                //Update UI
                uiController.GameShowHit(gameHits, id);

                //Test hits
                if (gameHits >= gameMaxHits)
                {
                    // Reaching 5 hits ends the round as a win.
                    GameOver(true);
                }
            }
        }
    }

    public void GameHitCheat()
    {
        // Hits only the first unfound difference, then returns.
        for (int i = 0; i < gameDiffStatus.Length; i++)
        {
            if (gameDiffStatus[i] == 0)
            {
                GameHit(i + 1); //Makes the for loop break (just to prevent conflicting with final dif)
                return;
            }
        }
    }

    public void GameMiss()
    {
        // A miss with no touched image and a zero position.
        GameMiss(0, Vector2.zero);
    }

    public void GameMiss(int touchedImage, Vector2 position)
    {
        if (takeInput == true)
        {
            if (gameRunning == true)
            {
                // The UI gets the life count before it drops: from 3 lives it hides life 3 and the
                // count becomes 2; the third miss brings it to 0 and ends the round as a loss.
                uiController.GameHideLife(gameLives, touchedImage, position);
                if (dataSettingVibration) Handheld.Vibrate();
                if (--gameLives <= 0)
                {
                    GameOver(false);
                }
            }
        }
    }

    /*
     * Game end
     */

    private void GameOver(bool result)
    {
        //Take input away and clear vars
        gameRunning = false;
        // Stopping the round and taking input away blocks further hits, misses and hints during
        // the delay.
        TakeInput(false);

        //Stats
        statsLevelsPlayed++;

        // Decided at the end of each round; the win and lose buttons read it.
        modalShowLike = promoController.ShouldRate();
        var gameOverDelay = 0f;
        //Calculate delay for zoom
        if (uiController.GameIsZoomActive())
        {
            // Gives the zoom reset time to finish: with defaults, a zoomed win shows its screen
            // after 1 + 0.5 = 1.5 s.
            gameOverDelay = durationGameoverZoomDelay;
        }
        uiController.GameZoomReset();

        if (result)
        {
            Invoke("GameOverWin", durationGameover + gameOverDelay);
        }
        else
        {
            Invoke("GameOverLose", durationGameover + gameOverDelay);
            // The lose sound is scheduled separately, 0.4 s after the round ends plus any zoom
            // delay.
            Invoke("GameOverLoseSfx", 0.4f + gameOverDelay);
        }
    }


    //Win results
    private void GameOverWin()
    {
        // Starts the win screen fade, then fills the grades in the same call.
        SetStateWin();

        audioController.PlaySfxWin();

        //Calculate lives result
        gameResultLives = (Results)gameLives;

        //Calculate time result
        if (gameTimeFlagA == false)
        {
            // Gold if the first alert never fired (more than 60.3 s left with defaults), Silver if
            // only the first fired, Bronze if both did.
            gameResultTime = Results.Gold;
        }
        else
        {
            if (gameTimeFlagB == false)
            {
                gameResultTime = Results.Silver;
            }
            else
            {
                gameResultTime = Results.Bronze;
            }
        }

        //Calculate hints result
        switch (gameUsedHints)
        {
            // 0 hints used is Gold, 1 is Silver, 2 or 3 are Bronze; more than 3, possible only
            // with endlessHints, gives Null.
            case 0:
                {
                    gameResultHints = Results.Gold;
                    break;
                }
            case 1:
                {
                    gameResultHints = Results.Silver;
                    break;
                }
            case 2:
                {
                    gameResultHints = Results.Bronze;
                    break;
                }
            case 3:
                {
                    gameResultHints = Results.Bronze;
                    break;
                }
            default:
                {
                    gameResultHints = Results.Null;
                    break;
                }
        }

        //Prize or not
        if (gameResultLives == Results.Gold && gameResultTime == Results.Gold && gameResultHints == Results.Gold)
        {
            gameResultPrize = true;
        }
        else
        {
            gameResultPrize = false;
        }

        //Update UI
        uiController.StateWinUpdateResults(gameResultLives, gameResultTime, gameResultHints);

        //Update data
        bool newLevelUnlocked = false;

        // The unlocked count and the newly-unlocked slot update happen only on the first win of a
        // level.
        if (dataSelectedLevel.GetLevelUnlocked() == false)
        {
            dataLevelsUnlocked++;
            newLevelUnlocked = true;
            dataController.UpdateLevelsGridData(dataSelectedLevel.GetLevelId(), (gameResultPrize ? 2 : 1)); //This is to prevent the level blinking that appears when newly unlocked.
        }

        // Each stored result is the new one only when it beats the saved one, otherwise 0
        // (Results.Null) is passed. For example, saved Silver and new Gold passes Gold, while
        // saved Gold and new Silver passes 0. The in-memory level's setters below likewise keep
        // the better of the two.
        dataController.SaveGameResult(dataSelectedLevel.GetLevelId(), true, (gameResultLives > dataSelectedLevel.GetResultLives() ? gameResultLives : 0), (gameResultTime > dataSelectedLevel.GetResultTime() ? gameResultTime : 0),(gameResultHints > dataSelectedLevel.GetResultHints() ? gameResultHints : 0), gameResultPrize, dataTotalHints);
        dataSelectedLevel.SetLevelUnlocked();
        dataSelectedLevel.SetResultLives(gameResultLives);
        dataSelectedLevel.SetResultTime(gameResultTime);
        dataSelectedLevel.SetResultHints(gameResultHints);
        dataSelectedLevel.SetResultPrize(gameResultPrize);

        //Update grid UI
        uiController.StateLevelsUpdateHints(dataTotalHints);
        uiController.StateLevelsUpdateTotal(dataLevelsUnlocked, dataTotalLevels);
        uiController.StateLevelsUpdateSlot(dataSelectedLevel.GetLevelId(), newLevelUnlocked, gameResultPrize);
        uiController.StateLevelsSelectSlot(dataSelectedLevel);
    }

    //Lose results
    private void GameOverLose()
    {
        // The lose screen fade starts here and the puff sound follows 0.1 s later.
        SetStateLose();
        Invoke("GameOverLosePuffSfx", 0.1f);
    }
    private void GameOverLoseSfx()
    {
        audioController.PlaySfxLose();
    }
    private void GameOverLosePuffSfx()
    {
        audioController.PlaySfxPuff();
    }
}
