/*
 * Drives every screen of a spot-the-difference game: it shows, hides and fades the menu, settings,
 * help, level grid, loading, game, pause, win, lose and modal views in response to calls from
 * LogicController, which owns the game state and receives button clicks back through listeners
 * attached here. Level pictures are loaded from Resources into two shared textures, and difference
 * positions come from DataController, then are scaled onto the on-screen images. Fades go through
 * UiFader components and switch LogicController input off until a fade reports completion; a
 * single pending callback slot and a single pending swap target are shared by all fades. Win and
 * lose screens reveal their parts on Invoke timers, with audio cues from AudioController. Awake
 * must run first, because it caches the sibling controllers and RectTransforms and builds the
 * sprites every later method writes into.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiController : MonoBehaviour
{
    // to public values: ///////////////////////////////////////////////////////
    public const int GAME_PICTURE_WIDTH = 720;
    public const int GAME_PICTURE_HEIGHT = 510;
    /// <summary>
    /// Palette shown in the settings color grid; slot ids are 1-based, so color slot n shows and
    /// applies BackgroundColors[n-1].
    /// </summary>
    public Color[] BackgroundColors;
    /// <summary>
    /// Its width divided by its height is the screen ratio UiRatioFixer compares against the canvas
    /// reference resolution.
    /// </summary>
    public RectTransform UiSafeArea;
    ////////////////////////////////////////////////////////////////////////////


    // support variables: //////////////////////////////////////////////////////
    private const string levelsSlotPrefix = "slot_";
    /// <summary>
    /// Sibling components fetched in Awake; every method that calls them assumes they sit on the
    /// same GameObject as this one.
    /// </summary>
    private LogicController logicController;
    private DataController dataController;
    private AudioController audioController;
    
    /// <summary>
    /// Shared pixel storage for the two pictures: textureA feeds the level preview, pause preview
    /// and game image A, so loading a level's A picture updates all three, while textureB feeds
    /// only game image B.
    /// </summary>
    private Texture2D textureA;
    private Texture2D textureB;
    ////////////////////////////////////////////////////////////////////////////
    
    
    // toggle fading callback helpers: /////////////////////////////////////////
    private MonoBehaviour  toggleFadingCallback;
    /// <summary>
    /// Method name passed to SendMessage on toggleFadingCallback; null together with it when
    /// nothing is pending.
    /// </summary>
    private string toggleFadingCallbackName;
    ////////////////////////////////////////////////////////////////////////////
    
    
    // swap elems callback helpers: ////////////////////////////////////////////
    private GameObject swapElemIn;
    ////////////////////////////////////////////////////////////////////////////
    
    
    // Unity inspector vars: ///////////////////////////////////////////////////
    [Header("View Splash")]
    public GameObject view_splash;
    public Text       view_splash_text_music;
    
    [Header("View Main")]
    public GameObject view_main;
    public GameObject view_main_group_main;
    public GameObject view_main_group_quit;
    public GameObject view_main_button_start;
    
    [Header("View Settings")]
    public Camera   view_settings_bg_main;
    public Image    view_settings_bg_modal;
    public GameObject view_settings;
    public GameObject view_settings_colors_grid;
    public GameObject view_settings_group_reset;
    public GameObject view_settings_group_reset_confirm;
    public GameObject view_settings_group_reset_confirmed;
    public Image    view_settings_button_vibration;
    public Image    view_settings_button_sfx;
    public Image    view_settings_button_music;
    public ScrollRect view_settings_colors_grid_scroll;
    /// <summary>
    /// Highlight instance created the first time a color is selected and reparented afterwards
    /// instead of being recreated.
    /// </summary>
    private GameObject view_settings_color_slot_selector;
    
    [Header("View Help")]
    public GameObject view_help;
    public GameObject view_help_group_top;
    public GameObject view_help_group_1;
    public GameObject view_help_group_2;
    public GameObject view_help_group_3;
    public GameObject view_help_group_4;
    public Text       view_help_text_pages;
    public GameObject view_help_button_l;
    public GameObject view_help_button_r;
    public GameObject view_help_button_exit;

    /// <summary>
    /// Current help page, kept in the range 1 to 4 by StateHelpPager and reset to 1 by
    /// StateHelpResetView.
    /// </summary>
    private int       view_help_page;

    [Header("View Levels")]
    public GameObject view_levels;
    public GameObject view_levels_grid;
    public GameObject view_levels_group_info;
    public GameObject view_levels_group_credits;
    public Text       view_levels_text_levels;
    public Text       view_levels_text_hints;
    public Text       view_levels_text_level;
    public Text       view_levels_text_author;
    public Image      view_levels_sprite_level;
    /// <summary>
    /// Cached in Awake from view_levels_sprite_level so StateLevelsSelectSlot can restart its idle
    /// animation.
    /// </summary>
    private Animator  view_levels_sprite_level_animator;
    public Image      view_levels_icon_crown;
    public Image      view_levels_icon_medal_lives;
    public Image      view_levels_icon_medal_time;
    public Image      view_levels_icon_medal_hints;
    public AspectRatioFitter view_levels_ratio_fitter;
    public ScrollRect view_levels_grid_scroll;
    /// <summary>
    /// Highlight for the selected level slot; created lazily in StateLevelsSelectSlot, so grid
    /// methods that reparent it expect at least one selection to have happened.
    /// </summary>
    private GameObject view_levels_slot_selector;
    
    [Header("View Loading")]
    public GameObject view_loading;
    public Text       view_loading_text_level;
    public Text       view_loading_text_tip;
    
    [Header("View Game")]
    public GameObject view_game;
    public GameObject view_game_banner_bg;
    public GameObject view_game_group_top;
    public GameObject view_game_group_icons;
    public GameObject view_game_group_shadows;
    public ScrollRect view_game_mask_a_scroll;
    public ScrollRect view_game_mask_b_scroll;
    public Image      view_game_image_a;
    public Image      view_game_image_b;
    /// <summary>
    /// RectTransforms of the two game images, used for zoom scaling, for converting touches to
    /// local points and for the real image size when placing difference marks.
    /// </summary>
    private RectTransform view_game_image_a_rt;
    private RectTransform view_game_image_b_rt;
    /// <summary>
    /// Found-counter icons; the nth one lights up when the nth difference of the level is found.
    /// </summary>
    public GameObject view_game_icon_hit_1;
    public GameObject view_game_icon_hit_2;
    public GameObject view_game_icon_hit_3;
    public GameObject view_game_icon_hit_4;
    public GameObject view_game_icon_hit_5;
    /// <summary>
    /// Three remaining-life icons, all shown at game start and hidden one by one by GameHideLife.
    /// </summary>
    public GameObject view_game_icon_life_1;
    public GameObject view_game_icon_life_2;
    public GameObject view_game_icon_life_3;
    public GameObject view_game_button_hints;
    /// <summary>
    /// Mark objects over image A and image B for the five differences; each pair shares the same
    /// position, animator trigger and raycast setting.
    /// </summary>
    public GameObject view_game_hit_a_1;
    public GameObject view_game_hit_a_2;
    public GameObject view_game_hit_a_3;
    public GameObject view_game_hit_a_4;
    public GameObject view_game_hit_a_5;
    public GameObject view_game_hit_b_1;
    public GameObject view_game_hit_b_2;
    public GameObject view_game_hit_b_3;
    public GameObject view_game_hit_b_4;
    public GameObject view_game_hit_b_5;
    /// <summary>
    /// Single miss mark per image, moved to each wrong tap and replayed by trigger.
    /// </summary>
    public GameObject view_game_miss_a;
    public GameObject view_game_miss_b;
    public Animator   view_game_icon_time_animator;
    public RectTransform view_game_icon_time_fill;
    /// <summary>
    /// Canvas rect whose local space the life and hint particle systems are positioned in, via
    /// GetRectPositionFromWorldPoint.
    /// </summary>
    public RectTransform particles_parent_rect;
    public ParticleSystem particles_life;
    public ParticleSystem particles_hint;
    public Image      view_game_sprite_separator;
    public GameObject view_game_sprite_zoom;
    public Text       view_game_text_zoom;
    /// <summary>
    /// True once GameZoomUpdate has scaled the images, false after GameZoomReset.
    /// </summary>
    private bool      gameZoomActive;
    /// <summary>
    /// Level id stored by GameSetUi and read whenever difference marks are positioned again, for
    /// example after a screen ratio change.
    /// </summary>
    private int       lastSelectedLevel;
    
    [Header("View Pause")]
    public GameObject view_pause;
    public GameObject view_pause_group_resume;
    public GameObject view_pause_group_quit;
    public Text       view_pause_text_level;
    public Text       view_pause_text_author;
    public Image      view_pause_sprite_level;
    public Image      view_pause_button_vibration;
    public Image      view_pause_button_sfx;
    public Image      view_pause_button_music;
    
    [Header("View Win")]
    public GameObject view_win;
    public GameObject view_win_group_lives;
    public GameObject view_win_group_time;
    public GameObject view_win_group_hints;
    public GameObject view_win_group_bottom;
    public Text       view_win_text_message;
    public Text       view_win_text_total;
    public GameObject view_win_sprite_face;
    public GameObject view_win_icon_crown;
    public Image      view_win_icon_medal_lives;
    public Image      view_win_icon_medal_time;
    public Image      view_win_icon_medal_hints;
    public ParticleSystem particles_stars;
    public ParticleSystem particles_shimmer;
    public Button view_win_button_play;
    
    [Header("View Lose")]
    public GameObject view_lose;
    public GameObject view_lose_group_bottom;
    public Text       view_lose_text_message;
    public ParticleSystem particles_smoke;
    public ParticleSystem particles_trash_symbols;
    public ParticleSystem particles_trash_icons;
    public Button view_lose_button_skip;
    
    [Header("View Modal")]
    public GameObject view_modal;
    public GameObject view_modal_group_options;
    public GameObject view_modal_group_nooptions;
    public Text       view_modal_text_message;
    
    [Header("Prefabs")]
    public GameObject prefabColorSlot;
    public GameObject prefabColorSelector;
    public GameObject prefabSlotUnlocked;
    public GameObject prefabSlotLocked;
    public GameObject prefabSlotSelector;
    
    [Header("Sprites")]
    public Sprite spriteButtonVibrationOn;
    public Sprite spriteButtonVibrationOff;
    public Sprite spriteButtonSfxOn;
    public Sprite spriteButtonSfxOff;
    public Sprite spriteButtonMusicOn;
    public Sprite spriteButtonMusicOff;
    public Sprite spriteButtonHints3;
    public Sprite spriteButtonHints2;
    public Sprite spriteButtonHints1;
    public Sprite spriteButtonHints0;
    public Sprite spriteButtonHints;
    
    public Sprite spriteMedalLivesNull;
    public Sprite spriteMedalLivesBronze;
    public Sprite spriteMedalLivesSilver;
    public Sprite spriteMedalLivesGold;
    public Sprite spriteMedalTimeNull;
    public Sprite spriteMedalTimeBronze;
    public Sprite spriteMedalTimeSilver;
    public Sprite spriteMedalTimeGold;
    public Sprite spriteMedalHintsNull;
    public Sprite spriteMedalHintsBronze;
    public Sprite spriteMedalHintsSilver;
    public Sprite spriteMedalHintsGold;
    
    /// <summary>
    /// Pool of faces picked at random for unlocked level slots and for the win screen.
    /// </summary>
    public Sprite[] spriteSmileys;
    ////////////////////////////////////////////////////////////////////////////
    
    
    // ratio fixer vars: ///////////////////////////////////////////////////////
    private float screenLastRatio;
    private float screenActualRatio;
    /// <summary>
    /// Selects which medal sprite family UpdateMedalIcons uses.
    /// </summary>
    private enum Medals {Lives, Time, Hints};

    /// <summary>
    /// Default fade length in seconds, used whenever a fade is requested with a duration of zero or
    /// less.
    /// </summary>
    private float fadeDuration = .25f;
    ////////////////////////////////////////////////////////////////////////////
    


    // Unity methods: //////////////////////////////////////////////////////////
    void Awake()
    {
        // All three controllers are looked up on this GameObject; a missing one only fails later,
        // at the first method that uses it.
        logicController = GetComponent<LogicController>();
        dataController = GetComponent<DataController>();
        audioController = GetComponent<AudioController>();

        // Textures are square at 720 by 720, while the sprites below only cover a 720 by 510
        // rectangle starting at the bottom-left corner, matching the picture size.
        textureA = new Texture2D(GAME_PICTURE_WIDTH, GAME_PICTURE_WIDTH, TextureFormat.ETC2_RGBA8, false);
        textureB = new Texture2D(GAME_PICTURE_WIDTH, GAME_PICTURE_WIDTH, TextureFormat.ETC2_RGBA8, false);

        // Pivot at the center (.5, .5), so scaling the game images for zoom grows them around
        // their middle.
        Sprite spriteA = Sprite.Create(textureA, new Rect(0f, 0f, GAME_PICTURE_WIDTH, GAME_PICTURE_HEIGHT), new Vector2(.5f, .5f));
        Sprite spriteB = Sprite.Create(textureB, new Rect(0f, 0f, GAME_PICTURE_WIDTH, GAME_PICTURE_HEIGHT), new Vector2(.5f, .5f));
    
        // The A sprite is assigned to the level preview, pause preview and game image A, which all
        // show textureA; only game image B gets the B sprite.
        view_levels_sprite_level_animator = view_levels_sprite_level.GetComponent<Animator>();
        view_levels_sprite_level.sprite = spriteA;
        view_pause_sprite_level.sprite = spriteA;
        view_game_image_a.sprite = spriteA;
        view_game_image_b.sprite = spriteB;
        view_game_image_a_rt = view_game_image_a.GetComponent<RectTransform>();
        view_game_image_b_rt = view_game_image_b.GetComponent<RectTransform>();
        
        // With endless hints the button keeps one generic sprite for the whole session, and
        // GameUpdateHints never replaces it; otherwise it starts at the three-hints sprite.
        if(logicController.endlessHints) view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints;
        else view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints3;
        
        // Every view starts inactive so that LogicController decides which one appears first
        // through ToggleView or ToggleViewFading.
        view_splash.SetActive(false);
        view_main.SetActive(false);
        view_settings.SetActive(false);
        view_help.SetActive(false);
        view_levels.SetActive(false);
        view_loading.SetActive(false);
        view_game.SetActive(false);
        view_pause.SetActive(false);
        view_win.SetActive(false);
        view_lose.SetActive(false);
        view_modal.SetActive(false);
        
        // STATES INIT : settings init
        StateSettingsPopulateColorGrid();
        
        // Called last, once all views and the color grid exist.
        PrepareUiForBanner();
    }
    ////////////////////////////////////////////////////////////////////////////


    // UI ratio adjust methods: ////////////////////////////////////////////////
    public void UiRatioFixer() 
    {
        // Runs the adjustment only when the safe area ratio differs from the one last applied, so
        // calling this every frame costs one division and one compare.
        screenActualRatio = UiSafeArea.rect.width / UiSafeArea.rect.height;
        if (screenLastRatio != screenActualRatio)
        {
            // Both canvases are found by name on each ratio change; the back canvas's CanvasScaler
            // reference resolution gives the ratio the layout was designed for.
            Canvas backUI = GameObject.Find("ui_back").GetComponent<Canvas>();
            Canvas frontUI = GameObject.Find("ui_front").GetComponent<Canvas>();
            float referenceRatio = backUI.GetComponent<CanvasScaler>().referenceResolution.x / backUI.GetComponent<CanvasScaler>().referenceResolution.y;
            float toMatchWidthOrHeight;
            float toLevelsRatioFitter;
            // Screens narrower than the reference match width and screens as wide or wider match
            // height. Example: a reference of 1080x1920 gives 0.5625; a 1080x2340 safe area gives
            // about 0.46, which is narrower, so matchWidthOrHeight becomes 0 and the level image
            // fitter ratio becomes 2.
            if (screenActualRatio < referenceRatio)
            {
                toMatchWidthOrHeight = 0;
                toLevelsRatioFitter = 2f;
            }
            else
            {
                toMatchWidthOrHeight = 1;
                toLevelsRatioFitter = 1f;
            }
            Debug.Log("UiRatioFixer: screen change detected: referenceRatio:"+referenceRatio+" actualRatio:"+screenActualRatio);
            Debug.Log("UiRatioFixer: setting matchWoH to "+toMatchWidthOrHeight+" - levelsRatioFitter to "+toLevelsRatioFitter);
            // The same match value goes to both canvases so front and back layers scale
            // identically.
            backUI.GetComponent<CanvasScaler>().matchWidthOrHeight = toMatchWidthOrHeight;
            frontUI.GetComponent<CanvasScaler>().matchWidthOrHeight = toMatchWidthOrHeight;
            view_levels_ratio_fitter.aspectRatio = toLevelsRatioFitter;
            screenLastRatio = screenActualRatio;
            
            // Button scaling is checked again on every ratio change, using physical screen size
            // rather than the ratio.
            AddaptButtonsUsabilityToScreen(backUI);
            
            // Difference marks are placed from the image's current rect size, so while a game is
            // running they must be recomputed after the layout changes.
            if(logicController.IsGameRunning())
            {
                GameRepositionUiDiffs();
            }
        }
    }
    
    private void AddaptButtonsUsabilityToScreen(Canvas canvas)
    {
        // Physical size in inches from pixel size and dpi. Example: 750x1334 at 326 dpi gives
        // about 2.30 by 4.09 inches and a diagonal near 4.69, above the 4.1 limit, so buttons stay
        // unchanged. If Screen.dpi reports 0, the division yields infinity and no scaling happens.
        float w = Screen.width / Screen.dpi; // width in inches
        float h = Screen.height / Screen.dpi; // height in inches
        float diag = Mathf.Sqrt(w*w + h*h);
        
        // Only screens with a diagonal of 4.1 inches or less get enlarged buttons.
        if(diag <= 4.1f)
        {
            Debug.Log("UiButtonsFixer: small diag inches:"+diag+"\" - min: 4.1\"");
            Debug.Log("UiButtonsFixer: adapted buttons size to screen");
            
            // Inactive children are included, so buttons in hidden views are scaled too; scale is
            // set to an absolute 1.33 rather than multiplied, so repeated calls do not compound.
            foreach (Button btn in canvas.transform.GetComponentsInChildren<Button>(true))
                if (btn.CompareTag("ButtonS")) btn.GetComponent<RectTransform>().localScale = new Vector3(1.33f, 1.33f, 1f);
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // public util methods: ////////////////////////////////////////////////////
    private void PrepareUiForBanner()
    {
    }
    /// <summary>
    /// Maps a result to the sprite for one medal family; any result other than Bronze, Silver or
    /// Gold shows that family's empty sprite.
    /// </summary>
    private void UpdateMedalIcons(Image icon, Medals medal, LogicController.Results result)
    {
        if(medal == Medals.Lives)
        {
            if(result == LogicController.Results.Bronze)
                icon.sprite = spriteMedalLivesBronze;
            else if(result == LogicController.Results.Silver)
                icon.sprite = spriteMedalLivesSilver;
            else if(result == LogicController.Results.Gold)
                icon.sprite = spriteMedalLivesGold;
            else icon.sprite = spriteMedalLivesNull;
        }
        else if(medal == Medals.Time)
        {
            if(result == LogicController.Results.Bronze)
                icon.sprite = spriteMedalTimeBronze;
            else if(result == LogicController.Results.Silver)
                icon.sprite = spriteMedalTimeSilver;
            else if(result == LogicController.Results.Gold)
                icon.sprite = spriteMedalTimeGold;
            else icon.sprite = spriteMedalTimeNull;
        }
        else if(medal == Medals.Hints)
        {
            if(result == LogicController.Results.Bronze)
                icon.sprite = spriteMedalHintsBronze;
            else if(result == LogicController.Results.Silver)
                icon.sprite = spriteMedalHintsSilver;
            else if(result == LogicController.Results.Gold)
                icon.sprite = spriteMedalHintsGold;
            else icon.sprite = spriteMedalHintsNull;
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // UI toggle methods: //////////////////////////////////////////////////////
    public void ToggleView(bool value, LogicController.States s)
    {
        // Instant show or hide of the root object of a state's view, with no input lock.
        ToggleElem(value, GetViewByState(s));
    }
    
    /// <summary>
    /// Sets CanvasGroup alpha together with the active flag, so a later fade starts from a known
    /// alpha; the element must carry a CanvasGroup.
    /// </summary>
    private void ToggleElem(bool value, GameObject elem)
    {
        if (value)
        {
            elem.GetComponent<CanvasGroup>().alpha = 1f;
            elem.SetActive(true);
        }
        else
        {
            elem.GetComponent<CanvasGroup>().alpha = 0f;
            elem.SetActive(false);
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // UI fading methods: //////////////////////////////////////////////////////
    //-> To use to show/hide canvas groups or single root panel gameobjects
    //-> REQUIRES UiFader component to work, but all methods have swap methods
    //-> You will need to disable logic controller input for some time
    public void ToggleViewFading(bool value, LogicController.States s)
    {
        // Fades a state's view with the default duration and no follow-up callback.
        ToggleElemFading(value, GetViewByState(s), null, null);
    }

    /// <summary>
    /// After the fade ends, callback receives a SendMessage with callbackName, letting
    /// LogicController chain its next step on the fade's completion.
    /// </summary>
    public void ToggleViewFading(bool value, LogicController.States s, MonoBehaviour callback, string callbackName)
    {
        ToggleElemFading(value, GetViewByState(s), callback, callbackName);
    }

    /// <summary>
    /// Overloads pass -1 as the duration, which the full version replaces with fadeDuration.
    /// </summary>
    private void ToggleElemFading(bool value, GameObject elem)
    {
        ToggleElemFading(value, elem, null, null, -1);
    }
    
    private void ToggleElemFading(bool value, GameObject elem, float duration)
    {
        ToggleElemFading(value, elem, null, null, duration);
    }
    
    private void ToggleElemFading(bool value, GameObject elem, MonoBehaviour callback, string callbackName)
    {
        ToggleElemFading(value, elem, callback, callbackName, -1);
    }

    /// <summary>
    /// Every fade routes completion through ToggleElemFadingCallback on this object, which restores
    /// input and then forwards to the stored callback.
    /// </summary>
    private void ToggleElemFading(bool value, GameObject elem, MonoBehaviour callback, string callbackName, float duration)
    {
        // The caller's callback is stored before the fade starts, replacing any still pending from
        // an earlier fade.
        toggleFadingCallback = callback;
        toggleFadingCallbackName = callbackName;

        if(duration <= 0f) duration = fadeDuration; // defaults to components duration
        if(value) elem.GetComponent<UiFader>().FadeIn(duration, this, "ToggleElemFadingCallback");
        else elem.GetComponent<UiFader>().FadeOut(duration, this, "ToggleElemFadingCallback");
        
        // Input is switched off after the fade starts and stays off until a fade completion calls
        // ToggleElemFadingCallback.
        logicController.TakeInput(false);
    }

    private void ToggleElemFadingCallback()
    {
        // Input comes back before the forwarded callback runs, so the callback can switch it off
        // again by starting another fade.
        logicController.TakeInput(true);

        if(toggleFadingCallback != null)
        {
            // The pending callback is copied and the fields cleared before SendMessage, so a fade
            // started from inside the callback can store its own callback without it being wiped
            // afterwards.
            MonoBehaviour zCallback = toggleFadingCallback;
            string zCallbackName = toggleFadingCallbackName;
            toggleFadingCallback = null;
            toggleFadingCallbackName = null;
            zCallback.SendMessage(zCallbackName);
        }
    }

    /// <summary>
    /// Fades viewOut away, then viewIn in; the two fades run one after the other, so the swap lasts
    /// twice fadeDuration, 0.5 seconds by default.
    /// </summary>
    public void SwapViewFading(LogicController.States viewIn, LogicController.States viewOut)
    {
        SwapElemFading(GetViewByState(viewIn), GetViewByState(viewOut));
    }
    
    /// <summary>
    /// The element to show is saved in swapElemIn because the fade-out completion callback receives
    /// no arguments.
    /// </summary>
    private void SwapElemFading(GameObject elemIn, GameObject elemOut)
    {
        // save element that will be shown at the end of the fade out
        swapElemIn = elemIn;
        
        // start the fade out
        elemOut.GetComponent<UiFader>().FadeOut(fadeDuration, this, "SwapElemFadingOutCallback");
        
        // take logic controller input control away
        logicController.TakeInput(false);
    }
    
    // Called at the end of the first fade out and starts the fade in
    private void SwapElemFadingOutCallback()
    {
        // Reads swapElemIn at the moment the fade-out finishes, so the last swap requested wins if
        // two overlap.
        swapElemIn.GetComponent<UiFader>().FadeIn(fadeDuration, this, "SwapElemFadingInCallback");
    }
    
    // Called at the end of the second fade in and gives logic controller back input control
    private void SwapElemFadingInCallback()
    {
        // Input stays off through both halves of the swap and returns only here.
        logicController.TakeInput(true);
    }
    
    #region UIStates
    
    // Controller methods: /////////////////////////////////////////////////////
    private GameObject GetViewByState(LogicController.States s)
    {
        // Translates a LogicController state to its root view; states without a case return null.
        // The modal view has no state here and is handled by ModalShow and ModalHide.
        GameObject zView = null;
        switch (s)
        {
            case LogicController.States.Splash:
                zView = view_splash;
                break;
            case LogicController.States.Main:
                zView = view_main;
                break;
            case LogicController.States.Settings:
                zView = view_settings;
                break;
            case LogicController.States.Help:
                zView = view_help;
                break;
            case LogicController.States.Levels:
                zView = view_levels;
                break;
            case LogicController.States.Loading:
                zView = view_loading;
                break;
            case LogicController.States.Game:
                zView = view_game;
                break;
            case LogicController.States.Pause:
                zView = view_pause;
                break;
            case LogicController.States.Win:
                zView = view_win;
                break;
            case LogicController.States.Lose:
                zView = view_lose;
                break;
        }

        return zView;
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: main ui methods: /////////////////////////////////////////////////
    public void StateMainResetView()
    {
        // Restores the main menu to its default: start button visible, main group shown and quit
        // group hidden, all without fades.
        view_main_button_start.SetActive(true);
        
        ToggleElem(true, view_main_group_main);
        ToggleElem(false, view_main_group_quit);
    }

    /// <summary>
    /// Shows or hides the quit confirmation; the group being hidden disappears instantly while the
    /// other fades in, and the start button is hidden for as long as the quit group is up.
    /// </summary>
    public void ToggleStateMainQuit(bool value)
    {
        if(value)
        {
            view_main_button_start.SetActive(false);

            ToggleElem(false, view_main_group_main);
            ToggleElemFading(true, view_main_group_quit);
        }
        else
        {
            view_main_button_start.SetActive(true);

            ToggleElemFading(true, view_main_group_main);
            ToggleElem(false, view_main_group_quit);
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: help ui methods: /////////////////////////////////////////////////
    public void StateHelpResetView(bool forced)
    {
        // Always restarts the help at page 1. When forced, the top group with the exit controls is
        // hidden so the help cannot be left before the last page.
        view_help_page = 1;

        ToggleElem(!forced, view_help_group_top);
        ToggleElem(true, view_help_group_1);
        ToggleElem(false, view_help_group_2);
        ToggleElem(false, view_help_group_3);
        ToggleElem(false, view_help_group_4);
        ToggleElem(false, view_help_button_l);
        ToggleElem(true, view_help_button_r);
        ToggleElem(false, view_help_button_exit);
        view_help_text_pages.text = "1/4";
    }
    
    /// <summary>
    /// Moves the help one page left (direction false) or right (direction true). Returns 1 when the
    /// page changed, 2 for a right move on page 4 so the caller can close the help, and 0 for a
    /// left move on page 1. Example: on page 3, moving right fades group 3 out and group 4 in,
    /// swaps the right arrow for the exit button, sets page 4 and shows "4/4".
    /// </summary>
    public int StateHelpPager(bool direction, bool forced)
    {
        int rVal = 0;

        // A move is valid when going left from pages 2 to 4 or right from pages 1 to 3.
        if ((!direction && view_help_page > 1) || (direction && view_help_page < 4)) // left: valid
        {
            rVal = 1;

            switch (view_help_page)
            {
                // The default branch handles page 1, where only a right move is valid and the left
                // arrow fades in.
                default:
                    if (direction)
                    {
                        ToggleElemFading(false, view_help_group_1);
                        ToggleElemFading(true, view_help_group_2);
                        ToggleElemFading(true, view_help_button_l);
                    }
                    break;
                case 2:
                    if (!direction)
                    {
                        ToggleElemFading(false, view_help_group_2);
                        ToggleElemFading(true, view_help_group_1);
                        ToggleElemFading(false, view_help_button_l);
                    }
                    else
                    {
                        ToggleElemFading(false, view_help_group_2);
                        ToggleElemFading(true, view_help_group_3);
                    }
                    break;
                case 3:
                    if (!direction)
                    {
                        ToggleElemFading(false, view_help_group_3);
                        ToggleElemFading(true, view_help_group_2);
                    }
                    else
                    {
                        ToggleElemFading(false, view_help_group_3);
                        ToggleElemFading(true, view_help_group_4);
                        ToggleElemFading(false, view_help_button_r);
                        ToggleElemFading(true, view_help_button_exit);

                        // On a forced help the top group appears instantly only on reaching the
                        // last page, giving the first way out.
                        if(forced) ToggleElem(true, view_help_group_top);
                    }
                    break;
                case 4:
                    if (!direction)
                    {
                        ToggleElemFading(false, view_help_group_4);
                        ToggleElemFading(true, view_help_group_3);
                        ToggleElemFading(true, view_help_button_r);
                        ToggleElemFading(false, view_help_button_exit);
                    }
                    break;
            }

            // The counter is updated after the fades are started, so each switch case reads the
            // page being left.
            if (direction) view_help_page++;
            else view_help_page--;
            view_help_text_pages.text = view_help_page + "/4";
        }
        else if(direction && view_help_page == 4) // right when help will close: invalid
        {
            rVal = 2;
        }

        return rVal;
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: settings ui methods: /////////////////////////////////////////////
    public void StateSettingsResetView(int colorId)
    {
        // Settings open with the plain reset group, hiding both confirmation stages left from an
        // earlier visit.
        ToggleElem(true, view_settings_group_reset);
        ToggleElem(false, view_settings_group_reset_confirm);
        ToggleElem(false, view_settings_group_reset_confirmed);
        
        // Asks the grid controller to scroll horizontally to the given color slot, queued on its
        // side.
        view_settings_colors_grid.GetComponent<UiGridController>().SetParentScrollPositionQueued(view_settings_colors_grid_scroll, UiGridController.ScrollDir.H, colorId);
    }
    public void StateSettingsUpdateLang(int id)
    {
        // Builds the localized level label followed by the id and writes it to the levels, loading
        // and pause views; the loading copy is upper-cased.
        string text = I2.Loc.ScriptLocalization.levels_selected +" "+id;
        view_levels_text_level.text = text;
        view_loading_text_level.text = text.ToUpper();
        view_pause_text_level.text = text;
    }
    
    private void StateSettingsPopulateColorGrid()
    {
        // Creates one slot per palette color, in palette order, named color_1, color_2 and so on.
        for (int i = 0; i < BackgroundColors.Length; i++)
        {
            // zId is a fresh variable per iteration, so each click listener captures its own
            // 1-based id rather than the loop counter's final value.
            int zId = i + 1;
            GameObject slot = Instantiate(prefabColorSlot, view_settings_colors_grid.transform, false);
            // The color swatch is the slot's second child (index 1); the prefab's child order must
            // keep it there.
            slot.transform.GetChild(1).GetComponent<Image>().color = BackgroundColors[i];
            slot.name = "color_" + zId;
            slot.GetComponentInChildren<Button>().onClick.AddListener(() => { logicController.StateSettingsButtonColor(zId); });
        }
    }
    
    /// <summary>
    /// Turns a 1-based color id into a palette index and applies it. Ids of 0 or outside
    /// 1..BackgroundColors.Length pick a random palette index; for example id 3 applies
    /// BackgroundColors[2].
    /// </summary>
    public void StateSettingsSelectColor(int id)
    {
        if (id < 0 || id > BackgroundColors.Length) id = 0; // random

        int zColorId;
        if (id == 0) zColorId = Random.Range(0, BackgroundColors.Length);
        else zColorId = id - 1;

        // handling hilite over selected slot
        if (view_settings_color_slot_selector == null)
        {
            // The highlight is parented under the grid child whose index equals id and is created
            // only once, later calls just reparent it.
            view_settings_color_slot_selector = Instantiate(prefabColorSelector, view_settings_colors_grid.transform.GetChild(id), false);
            view_settings_color_slot_selector.name = "color_selector";
        }
        else view_settings_color_slot_selector.transform.SetParent(view_settings_colors_grid.transform.GetChild(id), false);

        // Placed first among the slot's children so it draws behind the slot's own graphics.
        view_settings_color_slot_selector.transform.SetAsFirstSibling();

        // handling color selection
        StateSettingsApplyColor(zColorId);
    }

    /// <summary>
    /// Applies one palette entry to the settings camera background, the modal background image and
    /// the game separator; colorId must be a valid 0-based index.
    /// </summary>
    public void StateSettingsApplyColor(int colorId)
    {
        view_settings_bg_main.backgroundColor = BackgroundColors[colorId];
        view_settings_bg_modal.color = BackgroundColors[colorId];
        view_game_sprite_separator.color = BackgroundColors[colorId];
    }

    /// <summary>
    /// The settings and pause views each have their own vibration button, and both are kept showing
    /// the same on or off sprite; the sfx and music methods below follow the same rule.
    /// </summary>
    public void StateSettingsSetButtonVibration(bool value)
    {
        if (value)
        {
            view_settings_button_vibration.sprite = spriteButtonVibrationOn;
            view_pause_button_vibration.sprite = spriteButtonVibrationOn;
        }
        else
        {
            view_settings_button_vibration.sprite = spriteButtonVibrationOff;
            view_pause_button_vibration.sprite = spriteButtonVibrationOff;
        }
    }

    public void StateSettingsSetButtonSfx(bool value)
    {
        if (value)
        {
            view_settings_button_sfx.sprite = spriteButtonSfxOn;
            view_pause_button_sfx.sprite = spriteButtonSfxOn;
        }
        else
        {
            view_settings_button_sfx.sprite = spriteButtonSfxOff;
            view_pause_button_sfx.sprite = spriteButtonSfxOff;
        }
    }
    
    public void StateSettingsSetButtonMusic(bool value)
    {
        if (value)
        {
            view_settings_button_music.sprite = spriteButtonMusicOn;
            view_pause_button_music.sprite = spriteButtonMusicOn;
        }
        else
        {
            view_settings_button_music.sprite = spriteButtonMusicOff;
            view_pause_button_music.sprite = spriteButtonMusicOff;
        }
    }

    /// <summary>
    /// Swaps from the confirm group back to the plain reset group.
    /// </summary>
    public void StateSettingsShowGroupReset()
    {
        SwapElemFading(view_settings_group_reset, view_settings_group_reset_confirm);
    }

    /// <summary>
    /// Swaps from the plain reset group to the confirm group.
    /// </summary>
    public void StateSettingsShowGroupResetConfirm()
    {
        SwapElemFading(view_settings_group_reset_confirm, view_settings_group_reset);
    }

    /// <summary>
    /// Swaps from the confirm group to the message that the reset was done.
    /// </summary>
    public void StateSettingsShowGroupResetConfirmed()
    {
        SwapElemFading(view_settings_group_reset_confirmed, view_settings_group_reset_confirm);
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: levels ui methods: ///////////////////////////////////////////////
    public void StateLevelsResetView(int levelId)
    {
        // The levels view reopens on level info rather than credits, and the grid scrolls
        // vertically, queued, to the given level.
        ToggleElem(true, view_levels_group_info);
        ToggleElem(false, view_levels_group_credits);

        view_levels_grid.GetComponent<UiGridController>().SetParentScrollPositionQueued(view_levels_grid_scroll, UiGridController.ScrollDir.V, levelId);
    }
    
    /// <summary>
    /// Clears the level grid so it can be rebuilt; the selector must already exist.
    /// </summary>
    public void StateLevelsDepopulateGrid()
    {
        // The selector is detached first so destroying the slots does not destroy it along with
        // its parent; it is reused by later selections.
        view_levels_slot_selector.transform.SetParent(null, false);
        // destroy grid slots:
        foreach (Transform child in view_levels_grid.transform)
            GameObject.Destroy(child.gameObject);
    }
    
    /// <summary>
    /// Builds total slots in level order, reading one status per level from DataController: 0 is
    /// locked, any other value unlocked, and 2 also shows the prize marker. The status array must
    /// hold at least total entries.
    /// </summary>
    public void StateLevelsPopulateGrid(int total)
    {
        int[] levelSlotsStatus = dataController.GetLevelsGridData();

        // populate grid
        for (int i = 1; i <= total; i++)
        {
            GameObject slot;
            if(levelSlotsStatus[i-1] == 0)
            {
                slot = Instantiate(prefabSlotLocked, view_levels_grid.transform, false);
                // A locked slot shows its level number in the text nested at child 0, then child 0
                // again.
                slot.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = i.ToString();
            }
            else
            {
                slot = Instantiate(prefabSlotUnlocked, view_levels_grid.transform, false);
                // An unlocked slot gets a random face at child 1, child 0; child 0 of the slot is
                // the prize marker.
                slot.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = spriteSmileys[Random.Range(0, spriteSmileys.Length)];
                if(levelSlotsStatus[i-1] == 2) slot.transform.GetChild(0).gameObject.SetActive(true);
            }
            
            // The name slot_N is how StateLevelsUpdateSlot later finds the slot for level N.
            slot.name = levelsSlotPrefix + i;
            // Copied per iteration so each listener reports its own level id.
            int zId = i;
            slot.GetComponentInChildren<Button>().onClick.AddListener(() => { logicController.StateLevelsButtonSlot(zId); });
        }
    }
    
    /// <summary>
    /// Updates one level slot after a result: unlock replaces the locked slot with an unlocked one,
    /// and prize shows the marker. The slot named slot_id must exist.
    /// </summary>
    public void StateLevelsUpdateSlot(int id, bool unlock, bool prize)
    {
        // Throws if no slot with that name exists.
        GameObject slot = view_levels_grid.transform.Find(levelsSlotPrefix + id).gameObject;

        // unlock slot:
        if (unlock)
        {
            // take the selector away
            view_levels_slot_selector.transform.SetParent(null, false);
            
            // destroy the locked slot
            Destroy(slot);
            
            // create new slot
            slot = Instantiate(prefabSlotUnlocked, view_levels_grid.transform, false);
            slot.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = spriteSmileys[Random.Range(0, spriteSmileys.Length)];
            slot.name = levelsSlotPrefix + id;
            // Destroy takes effect at the end of the frame, so the old slot is still in the grid
            // here; placing the new slot at id-1 puts it ahead of the old one, and once the old
            // one goes the grid order is back to level order.
            slot.transform.SetSiblingIndex(id - 1);
            // Captured copy so the listener keeps this slot's id.
            int zId = id;
            slot.GetComponentInChildren<Button>().onClick.AddListener(() => { logicController.StateLevelsButtonSlot(zId); });
            
            // repositioning selector
            view_levels_slot_selector.transform.SetParent(slot.transform, false);
        }

        // gain prize for finishing level
        if (prize)
        {
            // Works for both paths: slot is either the existing one or the freshly created
            // unlocked slot, and child 0 is the prize marker in the unlocked prefab.
            slot.transform.GetChild(0).gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Highlights a level and fills every place that shows the selected level: the label in three
    /// views, crown and medals, author credits and the preview picture.
    /// </summary>
    public void StateLevelsSelectSlot(LevelData levelData)
    {
        // handling hilite over selected slot
        int zId = levelData.GetLevelId();
        // Grid child order must match level order, since level N is taken as child N-1.
        if (view_levels_slot_selector == null)
        {
            view_levels_slot_selector = Instantiate(prefabSlotSelector, view_levels_grid.transform.GetChild(zId - 1), false);
            view_levels_slot_selector.name = "level_selector";
        }
        else view_levels_slot_selector.transform.SetParent(view_levels_grid.transform.GetChild(zId - 1), false);
        
        // Placed last among the slot's children so it draws above the slot graphics, the opposite
        // of the color selector.
        view_levels_slot_selector.transform.SetAsLastSibling();
        
        // updating info
        string levelText = I2.Loc.ScriptLocalization.levels_selected+" "+zId;
        // Same label format as StateSettingsUpdateLang, repeated here so a selection updates all
        // three views.
        view_levels_text_level.text = levelText;
        view_loading_text_level.text = levelText.ToUpper();
        view_pause_text_level.text = levelText;
        // Crown visibility and the three medal icons reflect the best stored results for this
        // level.
        view_levels_icon_crown.gameObject.SetActive(levelData.GetResultPrize());
        UpdateMedalIcons(view_levels_icon_medal_lives, Medals.Lives, levelData.GetResultLives());
        UpdateMedalIcons(view_levels_icon_medal_time, Medals.Time, levelData.GetResultTime());
        UpdateMedalIcons(view_levels_icon_medal_hints, Medals.Hints, levelData.GetResultHints());
        
        // updating visual:
        ImageConversion.LoadImage(textureA, Resources.Load<TextAsset>("level_" + zId + "_a").bytes);
        // The level's A picture is read as raw bytes from a Resources TextAsset named level_N_a
        // and decoded into textureA, so the levels preview, pause preview and game image A all
        // change together.
        view_levels_text_author.text = levelData.GetCreditsAuthor();
        view_pause_text_author.text = levelData.GetCreditsAuthor();
        
        // Selecting a level always returns the panel to info, away from credits.
        ToggleElem(true, view_levels_group_info);
        ToggleElem(false, view_levels_group_credits);

        // The idle animation restarts from time 0 only when the animator is active, since Play has
        // no effect on an inactive animator.
        if(view_levels_sprite_level_animator.isActiveAndEnabled) view_levels_sprite_level_animator.Play("levels_sprite_level_idle", -1, 0f);
    }
    
    /// <summary>
    /// Swaps between credits and info panels with a sequential fade.
    /// </summary>
    public void StateLevelsToggleCredits(bool value)
    {
        if (value) SwapElemFading(view_levels_group_credits, view_levels_group_info);
        else SwapElemFading(view_levels_group_info, view_levels_group_credits);
    }
    
    /// <summary>
    /// Shows unlocked over total, for example 12/40.
    /// </summary>
    public void StateLevelsUpdateTotal(int unlocked, int total)
    {
        view_levels_text_levels.text = unlocked.ToString() + "/" + total.ToString();
    }
    
    public void StateLevelsUpdateHints(int total)
    {
        view_levels_text_hints.text = total.ToString();
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: loading ui methods: //////////////////////////////////////////////
    public void StateLoadingTips()
    {
        // The integer overload excludes the upper bound, so this draws 1 to 10; case 1 is served
        // by the default branch, giving ten tips with equal chance.
        switch (Random.Range(1, 11))
        {
            case 2: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_2; break;
            case 3: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_3; break;
            case 4: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_4; break;
            case 5: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_5; break;
            case 6: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_6; break;
            case 7: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_7; break;
            case 8: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_8; break;
            case 9: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_9; break;
            case 10: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_10; break;
            default: view_loading_text_tip.text = I2.Loc.ScriptLocalization.loading_tip_1; break;
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: game ui methods: /////////////////////////////////////////////////
    public void StateGameStopView()
    {
        // Game particles are switched off when leaving the game; GameSetUi and GameRestoreUi turn
        // them back on.
        particles_life.gameObject.SetActive(false);
        particles_hint.gameObject.SetActive(false);
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: pause ui methods: ////////////////////////////////////////////////
    public void StatePauseResetView()
    {
        // Pause always reopens on the resume group, with the quit group hidden.
        ToggleElem(true, view_pause_group_resume);
        ToggleElem(false, view_pause_group_quit);
    }

    public void ToggleStatePauseQuit(bool value)
    {
        // Swaps pause groups with a sequential fade: true brings up quit, false returns to resume.
        if(value) SwapElemFading(view_pause_group_quit, view_pause_group_resume);
        else SwapElemFading(view_pause_group_resume, view_pause_group_quit);
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: win ui methods: //////////////////////////////////////////////////
    public void StateWinResetView()
    {
        // Everything the win sequence reveals starts transparent, so its fades start from alpha 0,
        // and the play button becomes clickable again after a last-level win disabled it.
        view_win_group_bottom.SetActive(false);
        view_win_icon_crown.GetComponent<CanvasGroup>().alpha = 0f;
        view_win_group_lives.GetComponent<CanvasGroup>().alpha = 0f;
        view_win_group_time.GetComponent<CanvasGroup>().alpha = 0f;
        view_win_group_hints.GetComponent<CanvasGroup>().alpha = 0f;
        view_win_group_bottom.GetComponent<CanvasGroup>().alpha = 0f;
        if(!view_win_button_play.IsInteractable()) view_win_button_play.interactable = true;
    }
    
    /// <summary>
    /// Sets the three win medals from this game's results before the sequence reveals them.
    /// </summary>
    public void StateWinUpdateResults(LogicController.Results livesResult, LogicController.Results timeResult, LogicController.Results hintsResult)
    {
        UpdateMedalIcons(view_win_icon_medal_lives, Medals.Lives, livesResult);
        UpdateMedalIcons(view_win_icon_medal_time, Medals.Time, timeResult);
        UpdateMedalIcons(view_win_icon_medal_hints, Medals.Hints, hintsResult);
    }

    /// <summary>
    /// Runs the win sequence: random face and celebration text, particles, then timed reveals. With
    /// prize: lives 1.7 s, time 1.95 s, hints 2.2 s, crown 2.8 s, shimmer and bottom buttons 3.4 s;
    /// without prize the bottom buttons appear at 2.8 s.
    /// </summary>
    public void StateWinPlayView(bool lastLevel, bool prize)
    {
        view_win_sprite_face.GetComponent<Image>().sprite = spriteSmileys[Random.Range(0, spriteSmileys.Length)];

        string message = "";
        // Draws 1 to 8, so every case sets a message before the exclamation mark is appended.
        switch(Random.Range(1, 9))
        {
            case 1: message = I2.Loc.ScriptLocalization.celebration_1; break;
            case 2: message = I2.Loc.ScriptLocalization.celebration_2; break;
            case 3: message = I2.Loc.ScriptLocalization.celebration_3; break;
            case 4: message = I2.Loc.ScriptLocalization.celebration_4; break;
            case 5: message = I2.Loc.ScriptLocalization.celebration_5; break;
            case 6: message = I2.Loc.ScriptLocalization.celebration_6; break;
            case 7: message = I2.Loc.ScriptLocalization.celebration_7; break;
            case 8: message = I2.Loc.ScriptLocalization.celebration_8; break;
        }
        view_win_text_message.text = message + "!";

        particles_stars.gameObject.SetActive(true);
        particles_shimmer.gameObject.SetActive(true);
        // Only the stars play now; the shimmer object is active but starts playing later, and only
        // when a prize was won.
        particles_stars.Play();

        // On the last level there is no next level, so the play button is disabled;
        // StateWinResetView re-enables it.
        if(lastLevel) view_win_button_play.interactable = false;

        // Invoke looks up these methods by name on this component, so renaming them breaks the
        // timing silently.
        Invoke("StateWinShowGroupLives", 1.7f);
        Invoke("StateWinShowGroupTime", 1.95f);
        Invoke("StateWinShowGroupHints", 2.2f);
        if (prize)
        {
            Invoke("StateWinShowIconCrown", 2.8f);
            Invoke("StateWinShowParticlesShimmer", 3.4f);
            Invoke("StateWinShowGroupBottom", 3.4f);
        }
        else Invoke("StateWinShowGroupBottom", 2.8f);
    }

    /// <summary>
    /// Stops win visuals and the shimmer sound loop that StateWinShowParticlesShimmer may have
    /// started.
    /// </summary>
    public void StateWinStopView()
    {
        particles_stars.gameObject.SetActive(false);
        particles_shimmer.gameObject.SetActive(false);
        audioController.StopLoopShimmer();
    }
    
    /// <summary>
    /// Each medal reveal plays the medal sound and uses a short 0.1 s fade instead of the default.
    /// </summary>
    private void StateWinShowGroupLives()
    {
        audioController.PlaySfxMedal();
        ToggleElemFading(true, view_win_group_lives, .1f);
    }
    
    private void StateWinShowGroupTime()
    {
        audioController.PlaySfxMedal();
        ToggleElemFading(true, view_win_group_time, .1f);
    }
    
    private void StateWinShowGroupHints()
    {
        audioController.PlaySfxMedal();
        ToggleElemFading(true, view_win_group_hints, .1f);
    }
    
    /// <summary>
    /// The bottom buttons are the last reveal, so input is handed back here before they fade in.
    /// </summary>
    private void StateWinShowGroupBottom()
    {
        logicController.TakeInput(true);
        ToggleElemFading(true, view_win_group_bottom);
    }
    
    private void StateWinShowIconCrown()
    {
        audioController.PlaySfxCrown();
        ToggleElemFading(true, view_win_icon_crown, .1f);
    }
    
    /// <summary>
    /// Starts the looping shimmer sound with its particles; StateWinStopView stops the loop.
    /// </summary>
    private void StateWinShowParticlesShimmer()
    {
        audioController.PlayLoopShimmer();
        particles_shimmer.Play();
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // state: lose ui methods: /////////////////////////////////////////////////
    public void StateLoseResetView()
    {
        // Bottom buttons start hidden and the lose particle objects are switched on so
        // StateLosePlayView can play them; the skip button becomes clickable again after a
        // last-level loss disabled it.
        ToggleElem(false, view_lose_group_bottom);
        particles_smoke.gameObject.SetActive(true);
        particles_trash_symbols.gameObject.SetActive(true);
        particles_trash_icons.gameObject.SetActive(true);
        if(!view_lose_button_skip.IsInteractable()) view_lose_button_skip.interactable = true;
    }

    /// <summary>
    /// Plays the lose particles and reveals the bottom buttons 1.5 s later; skip is disabled on the
    /// last level, since there is no next level to skip to.
    /// </summary>
    public void StateLosePlayView(bool lastLevel)
    {
        particles_smoke.Play();
        particles_trash_symbols.Play();
        particles_trash_icons.Play();
        if(lastLevel) view_lose_button_skip.interactable = false;
        
        Invoke("StateLoseShowGroupBottom", 1.5f);
    }

    public void StateLoseStopView()
    {
        particles_smoke.gameObject.SetActive(false);
        particles_trash_symbols.gameObject.SetActive(false);
        particles_trash_icons.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Input comes back when the lose buttons appear, as on the win screen.
    /// </summary>
    private void StateLoseShowGroupBottom()
    {
        logicController.TakeInput(true);
        ToggleElemFading(true, view_lose_group_bottom);
    }
    ////////////////////////////////////////////////////////////////////////////
    
    
    // states: modal ui methods: ///////////////////////////////////////////////
    public void ModalShow(string message, bool options)
    {
        // options true shows the group with choices and hides the single-button group; false does
        // the reverse.
        view_modal_text_message.text = message;

        if(options)
        {
            view_modal_group_options.SetActive(true);
            view_modal_group_nooptions.SetActive(false);
        }
        else
        {
            view_modal_group_options.SetActive(false);
            view_modal_group_nooptions.SetActive(true);
        }
        
        // Fades the modal in with no callback, switching input off until the fade completes.
        ToggleElemFading(true, view_modal);
    }

    public void ModalHide()
    {
        ToggleElemFading(false, view_modal);
    }
    ////////////////////////////////////////////////////////////////////////////

    #endregion UIStates




    #region GameState    
    // game state methods: /////////////////////////////////////////////////////
    public void GameSetUi(int id)
    {
        // Stored first, because GamePositionUiDiffs reads it to fetch this level's differences.
        lastSelectedLevel = id;
        
        // load level images
        ImageConversion.LoadImage(textureB, Resources.Load<TextAsset>("level_" + id + "_b").bytes);

        // reset everything on game init
        view_game_button_hints.GetComponent<Button>().interactable = true;
        // Resets the game HUD to a fresh start: no differences found, three lives, full timer and
        // hints enabled.
        view_game_icon_hit_1.SetActive(false);
        view_game_icon_hit_2.SetActive(false);
        view_game_icon_hit_3.SetActive(false);
        view_game_icon_hit_4.SetActive(false);
        view_game_icon_hit_5.SetActive(false);
        view_game_icon_life_1.SetActive(true);
        view_game_icon_life_2.SetActive(true);
        view_game_icon_life_3.SetActive(true);
        GameUpdateTimeFill(1f);
        particles_life.gameObject.SetActive(true);
        particles_hint.gameObject.SetActive(true);
        
        // Marks are placed before being made tappable again, using the image size at this moment;
        // UiRatioFixer recomputes them if the layout changes later.
        GamePositionUiDiffs();
        
        // Found differences had raycasts turned off by GameShowHit; turning them back on makes all
        // five pairs tappable again.
        view_game_hit_a_1.GetComponent<Image>().raycastTarget = true;
        view_game_hit_b_1.GetComponent<Image>().raycastTarget = true;
        view_game_hit_a_2.GetComponent<Image>().raycastTarget = true;
        view_game_hit_b_2.GetComponent<Image>().raycastTarget = true;
        view_game_hit_a_3.GetComponent<Image>().raycastTarget = true;
        view_game_hit_b_3.GetComponent<Image>().raycastTarget = true;
        view_game_hit_a_4.GetComponent<Image>().raycastTarget = true;
        view_game_hit_b_4.GetComponent<Image>().raycastTarget = true;
        view_game_hit_a_5.GetComponent<Image>().raycastTarget = true;
        view_game_hit_b_5.GetComponent<Image>().raycastTarget = true;

        // game img zoom ui reset
        GameZoomReset();
    }
    
    /// <summary>
    /// Places the five mark pairs by turning picture coordinates into fractions and scaling them by
    /// the real image rect. Example: a difference at (360, 255) on a 540 by 382.5 image gives (540
    /// * 0.5, 382.5 * 0.5) = (270, 191.25). The level must supply at least five positions.
    /// </summary>
    private void GamePositionUiDiffs()
    {
        // positioning hit marks, shadows, ripples using xml info (max width: 720, max height: 510)
        // where x axis starts from left to right and y axis starts from bottom to top
        List<Vector2> diffsPositions = dataController.GetXMLLevelDifferences(lastSelectedLevel);

        float picWidth = GAME_PICTURE_WIDTH;
        float picHeight = GAME_PICTURE_HEIGHT;
        // Only image A's rect is measured; both mark sets use it, so the two images are assumed to
        // be the same size.
        float widthReal = view_game_image_a_rt.rect.width;
        float heightReal = view_game_image_a_rt.rect.height;
        view_game_hit_a_1.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[0].x / picWidth), heightReal * (diffsPositions[0].y / picHeight));
        view_game_hit_b_1.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[0].x / picWidth), heightReal * (diffsPositions[0].y / picHeight));
        view_game_hit_a_2.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[1].x / picWidth), heightReal * (diffsPositions[1].y / picHeight));
        view_game_hit_b_2.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[1].x / picWidth), heightReal * (diffsPositions[1].y / picHeight));
        view_game_hit_a_3.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[2].x / picWidth), heightReal * (diffsPositions[2].y / picHeight));
        view_game_hit_b_3.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[2].x / picWidth), heightReal * (diffsPositions[2].y / picHeight));
        view_game_hit_a_4.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[3].x / picWidth), heightReal * (diffsPositions[3].y / picHeight));
        view_game_hit_b_4.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[3].x / picWidth), heightReal * (diffsPositions[3].y / picHeight));
        view_game_hit_a_5.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[4].x / picWidth), heightReal * (diffsPositions[4].y / picHeight));
        view_game_hit_b_5.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthReal * (diffsPositions[4].x / picWidth), heightReal * (diffsPositions[4].y / picHeight));
    }

    /// <summary>
    /// Public entry used after ratio changes and before hints, so marks match the current image
    /// size.
    /// </summary>
    public void GameRepositionUiDiffs()
    {
        // for repositioning when ratio changes, for example: on phone rotation
        Debug.Log("UiDiffsRepositioner: all differences were repositioned");
        GamePositionUiDiffs();
    }

    /// <summary>
    /// Resets the stored animator state on all ten marks, before a saved game's statuses are
    /// applied.
    /// </summary>
    public void GameResetUiDiffs() // to use on restoring state save only: all hits hidden
    {
        view_game_hit_a_1.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_b_1.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_a_2.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_b_2.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_a_3.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_b_3.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_a_4.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_b_4.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_a_5.GetComponent<AnimatorOnEnableState>().Reset();
        view_game_hit_b_5.GetComponent<AnimatorOnEnableState>().Reset();
    }



    /// <summary>
    /// Applies a saved game: each of the first five status entries above 0 marks that difference
    /// found and stores the shown idle animator state on both images, otherwise the hidden state;
    /// the array needs at least five entries.
    /// </summary>
    public void GameRestoreUi(int[] gameDiffStatus) // to use on restoring state save only
    {
        // reset everything on game init
        particles_life.gameObject.SetActive(true);
        particles_hint.gameObject.SetActive(true);

        if (gameDiffStatus[0] > 0)
        {
            view_game_hit_a_1.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
            view_game_hit_b_1.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
        }
        else
        {
            view_game_hit_a_1.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
            view_game_hit_b_1.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
        }

        if (gameDiffStatus[1] > 0)
        {
            view_game_hit_a_2.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
            view_game_hit_b_2.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
        }
        else
        {
            view_game_hit_a_2.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
            view_game_hit_b_2.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
        }

        if (gameDiffStatus[2] > 0)
        {
            view_game_hit_a_3.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
            view_game_hit_b_3.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
        }
        else
        {
            view_game_hit_a_3.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
            view_game_hit_b_3.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
        }

        if (gameDiffStatus[3] > 0)
        {
            view_game_hit_a_4.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
            view_game_hit_b_4.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
        }
        else
        {
            view_game_hit_a_4.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
            view_game_hit_b_4.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
        }

        if (gameDiffStatus[4] > 0)
        {
            view_game_hit_a_5.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
            view_game_hit_b_5.GetComponent<AnimatorOnEnableState>().Save("game_hit_show_idle");
        }
        else
        {
            view_game_hit_a_5.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
            view_game_hit_b_5.GetComponent<AnimatorOnEnableState>().Save("game_hit_hidden");
        }
    }

    /// <summary>
    /// Lets the input side know whether the images are currently zoomed.
    /// </summary>
    public bool GameIsZoomActive()
    {
        return gameZoomActive;
    }
    
    /// <summary>
    /// Returns both images to scale 1, centers both scroll views, hides the zoom badge and shows
    /// 0%.
    /// </summary>
    public void GameZoomReset()
    {
        gameZoomActive = false;
        
        view_game_image_a_rt.localScale = new Vector2(1f, 1f);
        view_game_image_b_rt.localScale = new Vector2(1f, 1f);
        view_game_mask_a_scroll.normalizedPosition = new Vector2(.5f, .5f);
        view_game_mask_b_scroll.normalizedPosition = new Vector2(.5f, .5f);
        view_game_sprite_zoom.SetActive(false);
        view_game_text_zoom.text = "0%";
    }

    /// <summary>
    /// Shows the zoom badge when a zoom gesture begins, if it is not already showing.
    /// </summary>
    public void GameZoomStart()
    {
        if (!view_game_sprite_zoom.activeSelf) view_game_sprite_zoom.SetActive(true);
    }

    /// <summary>
    /// Pans both images by the same amount so A and B keep showing the same region; the new
    /// normalized position is clamped to 0..1 on each axis, starting from mask A's current
    /// position.
    /// </summary>
    public void GameZoomPanUpdate(Vector2 positionDelta, float speed)
    {
        float hori = Mathf.Clamp01(view_game_mask_a_scroll.normalizedPosition.x + positionDelta.x * speed);
        float vert = Mathf.Clamp01(view_game_mask_a_scroll.normalizedPosition.y + positionDelta.y * speed);
        view_game_mask_a_scroll.normalizedPosition = new Vector2(hori, vert);
        view_game_mask_b_scroll.normalizedPosition = new Vector2(hori, vert);
    }

    /// <summary>
    /// t is zoom progress from 0 to 1. Example: with a zoomMultiplier of 3 and t = 0.5, scale is 2
    /// and the text shows 50%.
    /// </summary>
    public void GameZoomUpdate(float t)
    {
        gameZoomActive = true;
        float scale = Mathf.Lerp(1f, logicController.zoomMultiplier, t);
        view_game_image_a_rt.localScale = new Vector2(scale, scale);
        view_game_image_b_rt.localScale = new Vector2(scale, scale);
        view_game_text_zoom.text = (int) (t*100) + "%";
        
        // needed to fix image position to fit 2 mask scrolls
        float hori = Mathf.Clamp01(view_game_mask_a_scroll.normalizedPosition.x);
        // After scaling, the scroll position is clamped again and copied to both scroll views so
        // the two images stay aligned.
        float vert = Mathf.Clamp01(view_game_mask_a_scroll.normalizedPosition.y);
        view_game_mask_a_scroll.normalizedPosition = new Vector2(hori, vert);
        view_game_mask_b_scroll.normalizedPosition = new Vector2(hori, vert);
    }

    /// <summary>
    /// total is the number of differences now found (1 to 5) and lights that counter icon; id is
    /// which difference (1 to 5) gets its marks shown. Values outside 1 to 5 change nothing in that
    /// switch.
    /// </summary>
    public void GameShowHit(int total, int id)
    {
        // audio
        audioController.PlaySfxHit(total);

        // life icons
        switch (total)
        {
            case 1:
                view_game_icon_hit_1.SetActive(true);
                break;
            case 2:
                view_game_icon_hit_2.SetActive(true);
                break;
            case 3:
                view_game_icon_hit_3.SetActive(true);
                break;
            case 4:
                view_game_icon_hit_4.SetActive(true);
                break;
            case 5:
                view_game_icon_hit_5.SetActive(true);
                break;
        }
        
        switch (id)
        {
            case 1:
                view_game_hit_a_1.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_b_1.GetComponent<Animator>().SetTrigger("show");
                // Turning raycasts off makes a found difference ignore further taps; GameSetUi
                // turns them back on.
                view_game_hit_a_1.GetComponent<Image>().raycastTarget = false;
                view_game_hit_b_1.GetComponent<Image>().raycastTarget = false;
                break;
            case 2:
                view_game_hit_a_2.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_b_2.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_a_2.GetComponent<Image>().raycastTarget = false;
                view_game_hit_b_2.GetComponent<Image>().raycastTarget = false;
                break;
            case 3:
                view_game_hit_a_3.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_b_3.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_a_3.GetComponent<Image>().raycastTarget = false;
                view_game_hit_b_3.GetComponent<Image>().raycastTarget = false;
                break;
            case 4:
                view_game_hit_a_4.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_b_4.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_a_4.GetComponent<Image>().raycastTarget = false;
                view_game_hit_b_4.GetComponent<Image>().raycastTarget = false;
                break;
            case 5:
                view_game_hit_a_5.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_b_5.GetComponent<Animator>().SetTrigger("show");
                view_game_hit_a_5.GetComponent<Image>().raycastTarget = false;
                view_game_hit_b_5.GetComponent<Image>().raycastTarget = false;
                break;
        }
    }

    /// <summary>
    /// Handles a wrong tap: miss sound, a miss mark on both images at the tapped point with a
    /// random tilt, one life icon removed and life particles emitted at that icon.
    /// </summary>
    public void GameHideLife(int id, int touchedImage, Vector2 position)
    {
        // play miss sfx
        audioController.PlaySfxMiss();

        // random miss marks rotation
        Vector3 rotationRandom = new Vector3(0, 0, Random.Range(-45f, 45f));

        // get mouse click in local space on touched image
        Vector2 positionLocalized = new Vector2();
        // touchedImage 1 or 2 turns the screen point into image A's or B's local space; any other
        // value places the mark at the center.
        if (touchedImage == 1)
        {
            // test mouse: is touched on A rect?
            RectTransformUtility.ScreenPointToLocalPointInRectangle(view_game_image_a_rt, position, Camera.main, out positionLocalized);
        }
        else if (touchedImage == 2)
        {
            // test mouse: is touched on B rect?
            RectTransformUtility.ScreenPointToLocalPointInRectangle(view_game_image_b_rt, position, Camera.main, out positionLocalized);
        }
        else positionLocalized = Vector2.zero; // place marked on center if couldn't touch images

        // object variables
        RectTransform miss_a_rt = view_game_miss_a.GetComponent<RectTransform>();
        RectTransform miss_b_rt = view_game_miss_b.GetComponent<RectTransform>();

        // place marks at click place on images and rotate it
        miss_a_rt.anchoredPosition = positionLocalized;
        miss_b_rt.anchoredPosition = positionLocalized;
        // Both marks share one random angle between -45 and 45 degrees, so they look the same on
        // the two images.
        miss_a_rt.localEulerAngles = rotationRandom;
        miss_b_rt.localEulerAngles = rotationRandom;

        // mark play fade animation
        view_game_miss_a.GetComponent<Animator>().SetTrigger("show");
        view_game_miss_b.GetComponent<Animator>().SetTrigger("show");

        // change ui to remove life and also get world space position for particles
        Vector3 pos;
        // ids 2 and 3 hide those life icons; any other id, including 1, hides the first.
        switch (id)
        {
            case 2:
                view_game_icon_life_2.SetActive(false);
                pos = view_game_icon_life_2.GetComponent<RectTransform>().position;
                break;
            case 3:
                view_game_icon_life_3.SetActive(false);
                pos = view_game_icon_life_3.GetComponent<RectTransform>().position;
                break;
            default:
                view_game_icon_life_1.SetActive(false);
                pos = view_game_icon_life_1.GetComponent<RectTransform>().position;
                break;
        }

        // particle life effect
        particles_life.GetComponent<RectTransform>().localPosition = GetRectPositionFromWorldPoint(pos);
        // The integer overload excludes the maximum, so 3 to 6 particles are emitted.
        particles_life.Emit(Random.Range(3, 7));
    }

    public void GameTiltTime()
    {
        // Triggers the time icon's tilt animation.
        view_game_icon_time_animator.SetTrigger("tilt");
    }

    public void GameUpdateTimeFill(float t)
    {
        // t is the fraction of time left: only the fill's top anchor moves, so 1 is full and 0 is
        // empty.
        view_game_icon_time_fill.anchorMax = new Vector2(view_game_icon_time_fill.anchorMax.x, t);
    }

    public void GameToggleHintsButton(bool v)
    {
        // Enables or disables the hints button.
        view_game_button_hints.GetComponent<Button>().interactable = v;
    }

    public void GameUpdateHints(int total)
    {
        // With endless hints the generic sprite set in Awake stays in place.
        if (!logicController.endlessHints)
        {
            // 3, 2 and 1 have their own sprites; any other count, including 0 and values above 3,
            // shows the empty sprite.
            switch (total)
            {
                case 3:
                    view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints3;
                    break;
                case 2:
                    view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints2;
                    break;
                case 1:
                    view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints1;
                    break;
                default:
                    view_game_button_hints.GetComponent<Image>().sprite = spriteButtonHints0;
                    break;
            }
        }
    }

    public void GameShowHints(int id)
    {
        // Marks are repositioned first so their world positions match the current layout before
        // the particles are placed on one of them.
        GameRepositionUiDiffs();
        
        // show particle hint effect
        Vector3 pa, pb;

        switch (id)
        {
            case 1:
                pa = view_game_hit_a_1.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_1.GetComponent<RectTransform>().position;
                break;
            case 2:
                pa = view_game_hit_a_2.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_2.GetComponent<RectTransform>().position;
                break;
            case 3:
                pa = view_game_hit_a_3.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_3.GetComponent<RectTransform>().position;
                break;
            case 4:
                pa = view_game_hit_a_4.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_4.GetComponent<RectTransform>().position;
                break;
            case 5:
                pa = view_game_hit_a_5.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_5.GetComponent<RectTransform>().position;
                break;
            // Ids outside 1 to 5 fall back to the first difference.
            default:
                pa = view_game_hit_a_1.GetComponent<RectTransform>().position;
                pb = view_game_hit_b_1.GetComponent<RectTransform>().position;
                break;
        }

        // The hint sparkle appears on image A or image B with equal chance.
        if (Random.value > .5f)
        {
            particles_hint.GetComponent<RectTransform>().localPosition = GetRectPositionFromWorldPoint(pa);
            particles_hint.Play();
        }
        else
        {
            particles_hint.GetComponent<RectTransform>().localPosition = GetRectPositionFromWorldPoint(pb);
            particles_hint.Play();
        }
    }

    /// <summary>
    /// Converts a world position to a screen point with Camera.main, then to a local point in
    /// particles_parent_rect, so particles can be placed over UI elements from other parents.
    /// </summary>
    private Vector2 GetRectPositionFromWorldPoint(Vector3 worldPos)
    {
        Vector2 loc = new Vector2();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(particles_parent_rect, Camera.main.WorldToScreenPoint(worldPos), Camera.main, out loc);

        return loc;
    }
    #endregion GameState
}
