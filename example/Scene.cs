/*
 * Builds the whole scene in code, keeping every object under an inactive root until the four roots
 * are activated as the last step. Build fixes the 1080 x 1920, 400 dpi screen and makes the
 * camera, the game_controller object carrying every controller, and two canvases. BuildViews then
 * creates one object per view_ field of UiController from the field's name and type, and the
 * prefabs, scroll grids, game pictures and LogicController-wired buttons follow. Inspect then
 * fills still-null public fields by type. The static back, front and main fields are shared by all
 * helpers, so Build sets them first.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene as the Unity editor would have saved it: the main object with its
/// controllers, the two canvases with every view, group, text, image and button that the scripts
/// name, and the prefabs (kept out of the scene). Picture A's bottom-left corner is at screen
/// (180, 1105) and picture B's at (180, 405), 720 x 510 each, on the default 1080 x 1920 screen.
/// </summary>
public static class Scene
{
    /// <summary>
    /// These are the transforms of the two canvases. Back holds the safe area and every view but
    /// view_modal, which goes on front with the debug button; Inspect gives Canvas fields back's
    /// canvas.
    /// </summary>
    static Transform back, front;
    /// <summary>
    /// This is the game_controller root; Inspect and Wire take controllers from it, so it must
    /// exist before either runs.
    /// </summary>
    static GameObject main;

    /// <summary>Builds the scene inactive, fills its fields, then activates it.</summary>
    public static GameObject Build()
    {
        Engine.Reset();
        // The pictures' screen positions in the summary follow from this size, with the safe area,
        // view_game and game_surface all stretched.
        Screen.width = 1080; Screen.height = 1920; Screen.dpi = 400f;

        var camera = Root("camera", typeof(Camera));
        camera.tag = "MainCamera";
        // All controllers share this one object, which is what lets Inspect fill any
        // MonoBehaviour-typed field with main.GetComponent.
        main = Root("game_controller", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioController),
            typeof(AdsController), typeof(DataController), typeof(LogicController), typeof(UiController),
            typeof(PromoController), typeof(BackButtonController));
        back = Canvas("ui_back");
        front = Canvas("ui_front");
        var logic = main.GetComponent<LogicController>();
        var ui = main.GetComponent<UiController>();
        logic.privacyUrl = "https://example.com/privacy";
        main.GetComponent<PromoController>().storeUrl = "market://details?id=com.example.spotthedifferences";

        var safeArea = Ui("ui_safe_area", back, typeof(UiRectChangeListener));
        Stretch(safeArea);
        // The safe area covers the back canvas, and any change of its rect calls UiRatioFixer.
        safeArea.GetComponent<UiRectChangeListener>().myUnityEvent.AddListener(ui.UiRatioFixer);
        ui.UiSafeArea = (RectTransform)safeArea.transform;
        ui.view_settings_bg_main = camera.GetComponent<Camera>();
        // There are 24 colours, computed from the index: i = 4 gives (4/24, 20/24, (4 % 3)/2) =
        // (0.167, 0.833, 0.5), and every third index has no blue.
        ui.BackgroundColors = Enumerable.Range(0, 24).Select(i => new Color(i / 24f, 1f - i / 24f, (i % 3) / 2f)).ToArray();
        ui.spriteSmileys = new[] { Sprite("smiley_1"), Sprite("smiley_2"), Sprite("smiley_3") };
        // BuildViews must come first, because Grid, BuildGame and BuildButtons all read the view
        // fields it sets.
        BuildViews(ui, safeArea.transform);
        BuildPrefabs(ui);

        // Scroll grids: the grid is the content of its ScrollRect.
        Grid(ui.view_settings_colors_grid, ui.view_settings_colors_grid_scroll, new Vector2(550, 210), new Vector2(1310, 210), 100f, 10f);
        // Three 200 cells with two 20 gaps take 640 of the 660 view width; the colour grid's 210
        // height fits two 100 rows and one 10 gap.
        Grid(ui.view_levels_grid, ui.view_levels_grid_scroll, new Vector2(660, 660), new Vector2(660, 1320), 200f, 20f);
        var random = Ui("color_random", ui.view_settings_colors_grid.transform, typeof(Image), typeof(Button));
        random.GetComponent<Button>().onClick.AddListener(() => logic.StateSettingsButtonColor(0));

        BuildGame(ui, logic);
        BuildButtons(ui, logic);

        var debug = Ui("debug_screenshot", front, typeof(Image), typeof(UiHoldableButton));
        Place(debug, new Vector2(0, 1), new Vector2(50, -50), new Vector2(80, 80));
        debug.GetComponent<UiHoldableButton>().onTouch.AddListener(logic.TakeDebugScreenshot);

        // Inspect runs after every object exists, since it looks for the GameInputController that
        // BuildGame adds. It touches only null fields, so values set above stay.
        foreach (var c in Engine.All().SelectMany(g => g.GetComponents<MonoBehaviour>())) Inspect(c);

        foreach (var root in new[] { main, camera, back.gameObject, front.gameObject }) root.SetActive(true);
        return main;
    }

    // Fills the inspector fields whose type says what they are.
    static void Inspect(MonoBehaviour c)
    {
        // Only public instance fields that are still null are filled; value-type fields are never
        // null, so they are never filled here.
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(c) == null))
        {
            // Names are cut from the field name: an AudioClip field clipWin drops four letters and
            // is named win, and a Sprite field spriteLogoBig drops six and gives logo_big.
            object value = f.FieldType == typeof(AudioClip) ? new AudioClip { name = Snake(f.Name.Substring(4)) }
                : f.FieldType == typeof(Sprite) ? Sprite(Snake(f.Name.Substring(6)))
                : f.FieldType == typeof(Canvas) ? back.GetComponent<Canvas>()
                : f.FieldType == typeof(GameInputController) ? Engine.All().Select(g => g.GetComponent<GameInputController>()).First(g => g != null)
                : typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) ? main.GetComponent(f.FieldType) : null;
            // Types outside the cases above give null and are skipped.
            if (value != null) f.SetValue(c, value);
        }
    }

    // Every view field of UiController, made from its name and type.
    static void BuildViews(UiController ui, Transform safeArea)
    {
        // Sorting on whether a name has more than two parts puts views like view_game before
        // children like view_game_image_a, so the parent lookup below finds a view already made.
        // view_settings_bg_main, a Camera, is set in Build instead.
        foreach (var f in typeof(UiController).GetFields().Where(f => f.Name.StartsWith("view_") && f.FieldType != typeof(Camera)).OrderBy(f => f.Name.Split('_').Length > 2))
        {
            var parts = f.Name.Split('_');
            bool isView = parts.Length == 2;
            // view_modal goes on front and the other views on the safe area. A child hangs on the
            // view named by its second part, so view_game_group_top sits under view_game, not
            // under a group.
            var parent = isView ? (f.Name == "view_modal" ? front : safeArea) : Field<GameObject>(ui, "view_" + parts[1]).transform;
            var go = Ui(f.Name.Substring(5), parent);
            // Views and groups fill their parent; anything else is a 100 x 100 box centred at the
            // top, 100 down.
            if (isView || f.Name.Contains("_group_")) Stretch(go);
            else Place(go, new Vector2(.5f, 1), new Vector2(0, -100), new Vector2(100, 100));
            // GameObject fields get UiFader, so the CanvasGroup it requires is added first.
            if (f.FieldType == typeof(GameObject)) { go.AddComponent<CanvasGroup>(); go.AddComponent<UiFader>(); }
            // The Image comes from the name or the type: view_game_mask_a_scroll, a ScrollRect,
            // gets one through _mask_.
            if (Regex.IsMatch(f.Name, "_(button|sprite|icon|hit|miss|mask)_") || f.FieldType == typeof(Image) || f.FieldType == typeof(Button)) go.AddComponent<Image>();
            if (f.Name.Contains("_button_")) go.AddComponent<Button>();
            // The field's own component is added only when the lines above have not added it, so a
            // Button field doesn't get a second Button.
            if (f.FieldType != typeof(GameObject) && go.GetComponent(f.FieldType) == null) go.AddComponent(f.FieldType);
            f.SetValue(ui, f.FieldType == typeof(GameObject) ? go : (object)go.GetComponent(f.FieldType));
        }
        ui.view_main_group_quit.SetActive(false);
        ui.view_levels_sprite_level.gameObject.AddComponent<Animator>();
        // particles_life and particles_hint move to particles_parent later in BuildGame; the win
        // and lose particles stay under their views.
        foreach (var name in new[] { "life", "hint" }) Particles(ui, "particles_" + name, ui.view_game);
        foreach (var name in new[] { "stars", "shimmer" }) Particles(ui, "particles_" + name, ui.view_win);
        foreach (var name in new[] { "smoke", "trash_symbols", "trash_icons" }) Particles(ui, "particles_" + name, ui.view_lose);
    }

    static void Particles(UiController ui, string field, GameObject view)
    {
        var go = Ui(field, view.transform, typeof(ParticleSystem));
        // The object name doubles as the UiController field name, found by reflection.
        typeof(UiController).GetField(field).SetValue(ui, go.GetComponent<ParticleSystem>());
    }

    // The two pictures with their hit and miss marks, on the surface that takes game input.
    static void BuildGame(UiController ui, LogicController logic)
    {
        // This is a stretched surface over view_game carrying the GameInputController; both
        // pictures' masks are moved onto it below.
        var surface = Ui("game_surface", ui.view_game.transform, typeof(GameInputController));
        Stretch(surface);
        var particles = Ui("particles_parent", ui.view_game.transform);
        Stretch(particles);
        ui.particles_parent_rect = (RectTransform)particles.transform;
        ui.particles_life.transform.SetParent(particles.transform, false);
        ui.particles_hint.transform.SetParent(particles.transform, false);

        foreach (var side in new[] { "a", "b" })
        {
            // Both fields already exist from BuildViews; here they are reparented and sized.
            var scroll = Field<ScrollRect>(ui, "view_game_mask_" + side + "_scroll");
            var image = Field<Image>(ui, "view_game_image_" + side);
            scroll.transform.SetParent(surface.transform, false);
            var mask = (RectTransform)scroll.transform;
            mask.anchorMin = new Vector2(0, .5f); mask.anchorMax = new Vector2(1, .5f);
            // On the 1080 x 1920 screen the mask is 1080 - 360 = 720 wide with 180 on each side
            // and 510 tall. For a it is centred 400 above the middle, so its bottom is at 960 +
            // 400 - 255 = 1105; for b, 960 - 300 - 255 = 405.
            mask.sizeDelta = new Vector2(-360, 510);
            mask.anchoredPosition = new Vector2(0, side == "a" ? 400 : -300);
            image.name = "image_" + side;
            image.tag = "GameSurface";
            image.transform.SetParent(mask, false);
            Stretch(image.gameObject);
            // The picture fills its mask and is the scroll's content, with the marks as its
            // children.
            scroll.content = (RectTransform)image.transform;
            // There are five hit marks per side, view_game_hit_a_1 to _5, each 80 x 80 and
            // anchored at the picture's bottom-left corner.
            for (int i = 1; i <= 5; i++)
            {
                var hit = Field<GameObject>(ui, "view_game_hit_" + side + "_" + i);
                hit.tag = "GameDifference";
                hit.transform.SetParent(image.transform, false);
                Place(hit, Vector2.zero, Vector2.zero, new Vector2(80, 80));
                hit.AddComponent<AnimatorOnEnableState>();
            }
            var miss = Field<GameObject>(ui, "view_game_miss_" + side);
            miss.transform.SetParent(image.transform, false);
            Place(miss, new Vector2(.5f, .5f), Vector2.zero, new Vector2(60, 60));
            // Setting raycastTarget to false keeps the miss mark from catching pointer raycasts
            // over the picture.
            miss.GetComponent<Image>().raycastTarget = false;
            miss.AddComponent<Animator>();
        }
        // Passing true for back also subscribes the button to the BackButtonController.
        Btn("game_button_pause", ui.view_game_group_top, logic.SetStatePause, true);
    }

    // A button for every handler a screen offers, wired as the scene would be.
    static void BuildButtons(UiController ui, LogicController logic)
    {
        // Wire is used for buttons BuildViews already made as fields; Btn makes new ones that have
        // no field.
        Wire(ui.view_main_button_start, logic.SetStateLevels);
        Btn("main_button_settings", ui.view_main_group_main, logic.SetStateSettings);
        Btn("main_button_privacy", ui.view_main_group_main, logic.PrivacyButtonOpenURL);
        Btn("main_button_quit", ui.view_main_group_main, logic.StateMainButtonQuit, true);
        Btn("main_button_quit_confirm", ui.view_main_group_quit, logic.StateMainButtonQuitConfirm);
        Btn("main_button_quit_cancel", ui.view_main_group_quit, logic.StateMainButtonQuitCancel, true);

        Btn("settings_button_back", ui.view_settings, logic.SetStateMain, true);
        Btn("settings_button_help", ui.view_settings, logic.SetStateHelp);
        // Each iteration has its own lang, so each button's lambda passes its own code.
        foreach (var lang in new[] { "en-US", "es", "ru", "de", "fr", "pt" })
            Btn("settings_button_lang_" + lang, ui.view_settings, () => logic.StateSettingsButtonLanguage(lang)).tag = "ButtonS";
        Wire(ui.view_settings_button_vibration, logic.StateSettingsButtonVibration).tag = "ButtonS";
        Wire(ui.view_settings_button_sfx, logic.StateSettingsButtonSfx).tag = "ButtonS";
        Wire(ui.view_settings_button_music, logic.StateSettingsButtonMusic).tag = "ButtonS";
        Btn("settings_button_reset", ui.view_settings_group_reset, logic.StateSettingsButtonReset);
        Btn("settings_button_reset_ok", ui.view_settings_group_reset_confirm, logic.StateSettingsButtonResetConfirmOk);
        Btn("settings_button_reset_no", ui.view_settings_group_reset_confirm, logic.StateSettingsButtonResetConfirmNo);

        Btn("help_button_back", ui.view_help_group_top, logic.StateHelpButtonBack, true);
        Wire(ui.view_help_button_l, () => logic.StateHelpButtonPager(false));
        Wire(ui.view_help_button_r, () => logic.StateHelpButtonPager(true));
        Wire(ui.view_help_button_exit, logic.StateHelpButtonBack);
        // This is a 900 x 1000 centred swipe area: a left swipe pages forward like the right
        // button, and a right swipe pages back.
        var swipe = Ui("help_swipe_surface", ui.view_help.transform, typeof(Image), typeof(UiSwipeSurface));
        swipe.tag = "SwipeSurface";
        Place(swipe, new Vector2(.5f, .5f), Vector2.zero, new Vector2(900, 1000));
        swipe.GetComponent<UiSwipeSurface>().onSwipeLeft.AddListener(() => logic.StateHelpButtonPager(true));
        swipe.GetComponent<UiSwipeSurface>().onSwipeRight.AddListener(() => logic.StateHelpButtonPager(false));

        Btn("levels_button_back", ui.view_levels, logic.SetStateMain, true);
        Btn("levels_button_play", ui.view_levels, logic.StateLevelsButtonPlay);
        Btn("levels_button_credits", ui.view_levels_group_info, logic.StateLevelsButtonCredits);
        Btn("levels_button_credits_close", ui.view_levels_group_credits, logic.StateLevelsButtonCreditsClose, true);
        Btn("levels_button_download", ui.view_levels_group_credits, logic.CreditsButtonDownloadIMG);
        Btn("levels_button_license", ui.view_levels_group_credits, logic.CreditsButtonOpenLicenseURL);
        Btn("levels_button_source", ui.view_levels_group_credits, logic.CreditsButtonOpenSourceURL);

        Wire(ui.view_game_button_hints, logic.GameButtonHint);

        Btn("pause_button_resume", ui.view_pause_group_resume, logic.StatePauseButtonResume, true);
        Btn("pause_button_help", ui.view_pause_group_resume, logic.SetStateHelp);
        Btn("pause_button_quit", ui.view_pause_group_resume, logic.StatePauseButtonBack);
        Btn("pause_button_quit_confirm", ui.view_pause_group_quit, logic.StatePauseButtonConfirm);
        Btn("pause_button_quit_cancel", ui.view_pause_group_quit, logic.StatePauseButtonCancel, true);
        Wire(ui.view_pause_button_vibration, logic.StateSettingsButtonVibration);
        Wire(ui.view_pause_button_sfx, logic.StateSettingsButtonSfx);
        Wire(ui.view_pause_button_music, logic.StateSettingsButtonMusic);

        Btn("win_button_back", ui.view_win_group_bottom, logic.StateWinButtonBack, true);
        ui.view_win_button_play.transform.SetParent(ui.view_win_group_bottom.transform, false);
        Wire(ui.view_win_button_play, logic.StateWinButtonPlay);
        Btn("lose_button_back", ui.view_lose_group_bottom, logic.StateLoseButtonBack, true);
        Btn("lose_button_retry", ui.view_lose_group_bottom, logic.StateLoseButtonRetry);
        ui.view_lose_button_skip.transform.SetParent(ui.view_lose_group_bottom.transform, false);
        Wire(ui.view_lose_button_skip, logic.StateLoseButtonSkip);

        // Yes and ok answer true and no answers false; no and ok also react to back.
        Btn("modal_button_yes", ui.view_modal_group_options, () => logic.ModalResponse(true));
        Btn("modal_button_no", ui.view_modal_group_options, () => logic.ModalResponse(false), true);
        Btn("modal_button_ok", ui.view_modal_group_nooptions, () => logic.ModalResponse(true), true);
    }

    static void BuildPrefabs(UiController ui)
    {
        ui.prefabColorSlot = Prefab("color_slot", typeof(Image), typeof(Button));
        Ui("frame", ui.prefabColorSlot.transform, typeof(Image));
        Ui("swatch", ui.prefabColorSlot.transform, typeof(Image));
        ui.prefabColorSelector = Prefab("color_selector", typeof(Image));
        ui.prefabSlotUnlocked = Prefab("slot_unlocked", typeof(Image), typeof(Button));
        Ui("crown", ui.prefabSlotUnlocked.transform, typeof(Image)).SetActive(false);
        Ui("smiley", Ui("face", ui.prefabSlotUnlocked.transform).transform, typeof(Image));
        ui.prefabSlotLocked = Prefab("slot_locked", typeof(Image), typeof(Button));
        Ui("number", Ui("lock", ui.prefabSlotLocked.transform).transform, typeof(Text));
        ui.prefabSlotSelector = Prefab("level_selector", typeof(Image));
    }

    /// <summary>
    /// Anchors and pivot are at the top-left, so the content starts at the view's top-left corner.
    /// viewSize sizes the ScrollRect and gridSize the content.
    /// </summary>
    static void Grid(GameObject grid, ScrollRect scroll, Vector2 viewSize, Vector2 gridSize, float cell, float spacing)
    {
        grid.AddComponent<GridLayoutGroup>();
        grid.AddComponent<UiGridController>();
        grid.transform.SetParent(scroll.transform, false);
        ((RectTransform)scroll.transform).sizeDelta = viewSize;
        var rt = (RectTransform)grid.transform;
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0, 1);
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = gridSize;
        var layout = grid.GetComponent<GridLayoutGroup>();
        layout.cellSize = new Vector2(cell, cell);
        layout.spacing = new Vector2(spacing, spacing);
        scroll.content = rt;
    }

    /// <summary>
    /// Components are added to an inactive object, and the root stays inactive until Build's last
    /// step.
    /// </summary>
    static GameObject Root(string name, params Type[] types)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    static Transform Canvas(string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        return go.transform;
    }

    static GameObject Prefab(string name, params Type[] types)
    {
        var go = Engine.Asset(new GameObject(name, typeof(RectTransform)));
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// SetParent with false keeps the new object's local values. The object is active itself, so it
    /// becomes active in the hierarchy when its root does.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    static GameObject Btn(string name, GameObject parent, UnityAction action, bool back = false)
    {
        var go = Ui(name, parent.transform, typeof(Image), typeof(Button));
        Place(go, new Vector2(.5f, 1), new Vector2(0, -100), new Vector2(160, 100));
        return Wire(go, action, back);
    }

    static GameObject Wire(Component c, UnityAction action) { return Wire(c.gameObject, action); }

    static GameObject Wire(GameObject go, UnityAction action, bool back = false)
    {
        go.GetComponent<Button>().onClick.AddListener(action);
        // The back subscription points at main's BackButtonController, so main must be built
        // first.
        if (back) go.AddComponent<UiSuscribeButtonToBack>().backController = main.GetComponent<BackButtonController>();
        return go;
    }

    static void Stretch(GameObject go)
    {
        var rt = (RectTransform)go.transform;
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// Both anchors sit at one point, so size is the absolute size and position is an offset from
    /// that point.
    /// </summary>
    static void Place(GameObject go, Vector2 anchor, Vector2 position, Vector2 size)
    {
        var rt = (RectTransform)go.transform;
        rt.anchorMin = rt.anchorMax = anchor; rt.anchoredPosition = position; rt.sizeDelta = size;
    }

    static T Field<T>(UiController ui, string name) { return (T)typeof(UiController).GetField(name).GetValue(ui); }

    /// <summary>
    /// This makes a sprite with a name and no texture, so Host's show prints its name.
    /// </summary>
    static Sprite Sprite(string name) { return new Sprite { name = name }; }

    // clipSfxHit1 -> sfx_hit_1
    static string Snake(string name) { return Regex.Replace(name, "(?<=.)([A-Z]|[0-9]+)", "_$1").ToLowerInvariant(); }
}
