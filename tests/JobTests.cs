/*
 * Plays the game end to end as a player would: each test builds a Play, feeds it host commands
 * such as click, wait, touch, key, screen, down and up, and checks the resulting view, sprites,
 * texts, PlayerPrefs and printed log lines. The Play helpers chain the usual route: ToMain waits
 * past the splash, ToLevels opens the grid, ToGame pages through the forced help and loading, Win
 * presses Q five times and Lose presses E three times, each followed by a wait. A Play built on an
 * earlier one reuses its data folder, which acts as a restart of the same install.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the design, each from the start as a player drives it.</summary>
public class JobTests
{
    /// <summary>
    /// Rounds to three decimals so that anchored positions, which pass through float scale
    /// divisions, can be compared exactly; for example, 200.0001 becomes 200.
    /// </summary>
    static float Round(float f) => (float)System.Math.Round(f, 3);

    [Fact]
    public void Start_SplashThenMainSeedsDefaultsAndKeepsProgress()
    {
        var play = new Play();
        // The splash still shows after one second and main is up by four; the wait that reaches
        // main also prints the full-screen switch. The first run seeds nine hints, en-US and
        // background colour entry 22, read back from PlayerPrefs and the camera.
        play.Run("wait 1");
        Assert.Equal("splash", play.View);
        Assert.Contains("[screen] full screen on", play.Run("wait 3"));
        Assert.Equal("main", play.View);
        Assert.Equal(9, PlayerPrefs.GetInt("data_total_hints"));
        Assert.Equal("en-US", PlayerPrefs.GetString("setting_language"));
        Assert.Equal(play.Ui.BackgroundColors[22].ToString(), Camera.main.backgroundColor.ToString());

        // Music is turned off and level 1 is won, so the restart below has both a setting and
        // progress to keep.
        play.Run("click main_button_settings", "wait 1", "click settings_button_music", "click settings_button_back", "wait 1");
        play.ToGame().Win();

        // Reuses the same data folder and rebuilds the scene, so everything read from here on
        // comes from saved data.
        var again = new Play(play);
        Assert.False(again.Get<DataController>().GetFlagFirstRun());
        // With music saved as off, entering the levels view plays no main song.
        Assert.DoesNotContain("[audio] song_main", again.ToLevels().Run("wait 1"));
        // One of the three levels is won.
        Assert.Equal("1/3", Play.Text("levels_text_levels"));
        Assert.Equal("button_music_off", again.Ui.view_settings_button_music.sprite.name);
    }

    [Fact]
    public void MainMenu_QuitConfirmAndCancelPrivacyAndBack()
    {
        // Quitting from main opens a confirm that replaces the menu buttons, so main_button_start
        // can't be found until Cancel is clicked.
        var play = new Play().ToMain();
        Assert.Contains("[url] https://example.com/privacy", play.Run("click main_button_privacy"));
        play.Run("click main_button_quit", "wait 0.5");
        Assert.Null(Play.Find("main_button_start"));
        play.Run("click main_button_quit_cancel", "wait 0.5");
        Assert.NotNull(Play.Find("main_button_start"));
        // Input is blocked while the transition runs: it is refused 0.1 s after the click and
        // accepted again by 0.6 s.
        play.Run("click main_button_settings", "wait 0.1");
        Assert.False(play.Logic.TakeInput());
        play.Run("wait 0.5");
        Assert.True(play.Logic.TakeInput());
        Assert.True(play.Ui.view_settings.activeSelf);
        Assert.False(play.Ui.view_main.activeSelf);
        play.Run("click settings_button_back", "wait 1");
        Assert.Equal("main", play.View);
        // Confirming the quit prints [quit] and sets the host's Quit flag, which is read through
        // Play.Quit.
        play.Run("click main_button_quit", "wait 0.5");
        Assert.Contains("[quit]", play.Run("click main_button_quit_confirm"));
        Assert.True(play.Quit);
    }

    [Fact]
    public void Settings_LanguageColourTogglesAndReset()
    {
        // Winning level 1 first gives the reset below a saved unlock to clear.
        var play = new Play().ToGame().Win();
        play.Run("click win_button_back", "wait 1", "click levels_button_back", "wait 1", "click main_button_settings", "wait 1");

        // Switching language relabels visible text at once and saves the language code.
        play.Run("click settings_button_lang_es");
        Assert.Equal("Nivel 1", play.Ui.view_levels_text_level.text);
        Assert.Equal("es", PlayerPrefs.GetString("setting_language"));
        // color_5 maps to entry 4 of BackgroundColors, and the selector mark moves under the
        // chosen cell; the random cell stores 0.
        play.Run("click color_5");
        Assert.Equal(play.Ui.BackgroundColors[4].ToString(), Camera.main.backgroundColor.ToString());
        Assert.Equal("color_5", Play.Find("color_selector").transform.parent.name);
        play.Run("click color_random");
        Assert.Equal("color_random", Play.Find("color_selector").transform.parent.name);
        Assert.Equal(0, PlayerPrefs.GetInt("setting_color"));

        // Each toggle swaps its button sprite to the _off variant and saves 0; turning music off
        // stops the main song that is playing.
        play.Run("click settings_button_vibration");
        Assert.Equal("button_vibration_off", Play.Sprite("settings_button_vibration"));
        Assert.Equal(0, PlayerPrefs.GetInt("setting_vibration"));
        Assert.Contains("[audio] stop song_main", play.Run("click settings_button_music"));
        play.Run("click settings_button_sfx");
        Assert.Equal("button_sfx_off", Play.Sprite("settings_button_sfx"));
        // With sfx now off, the language click prints no audio line.
        Assert.DoesNotContain("[audio]", play.Run("click settings_button_lang_en-US"));

        // Answering No keeps the data and brings the reset button back. Answering OK clears the
        // unlock, shows the confirmed group, resets the counter to 0/3 and puts a lock on the
        // first slot.
        play.Run("click settings_button_reset", "wait 0.6", "click settings_button_reset_no", "wait 0.6");
        Assert.NotNull(Play.Find("settings_button_reset"));
        Assert.Equal(1, PlayerPrefs.GetInt("data_level_unlocked_1"));
        play.Run("click settings_button_reset", "wait 0.6", "click settings_button_reset_ok", "wait 0.6");
        Assert.NotNull(Play.Find("settings_group_reset_confirmed"));
        Assert.Equal(0, PlayerPrefs.GetInt("data_level_unlocked_1"));
        Assert.Equal("0/3", play.Ui.view_levels_text_levels.text);
        Assert.Equal("lock", play.Ui.view_levels_grid.transform.GetChild(0).GetChild(0).name);
    }

    [Fact]
    public void Help_PagesByButtonsAndSwipesForcedOnceThenBackToSettingsOrPause()
    {
        // The first Play from the grid forces the help, which has no back button until its last
        // page.
        var play = new Play().ToLevels();
        play.Run("click levels_button_play", "wait 0.6");
        Assert.Equal("help", play.View);
        Assert.Null(Play.Find("help_button_back"));
        play.Run("click help_button_r", "wait 0.6");
        Assert.Equal("2/4", Play.Text("help_text_pages"));
        // A quick 200 px drag to the left turns to the next page; the same drag to the right turns
        // back.
        play.Run("touch 0 began 700 900", "touch 0 moved 500 900", "touch 0 ended 500 900", "wait 0.6");
        Assert.Equal("3/4", Play.Text("help_text_pages"));
        play.Run("touch 0 began 500 900", "touch 0 moved 700 900", "touch 0 ended 700 900", "wait 0.6");
        Assert.Equal("2/4", Play.Text("help_text_pages"));
        play.Run("click help_button_r", "wait 0.6", "click help_button_r", "wait 0.6");
        Assert.Equal("4/4", Play.Text("help_text_pages"));
        // Reaching page 4 of 4 shows the back button, and exit goes on to loading.
        Assert.NotNull(Play.Find("help_button_back"));
        play.Run("click help_button_exit", "wait 0.6");
        Assert.Equal("loading", play.View);

        // Help opened from pause starts at page 1, and its back button returns to pause.
        play.Run("wait 2", "click game_button_pause", "wait 1", "click pause_button_help", "wait 1");
        Assert.Equal("1/4", Play.Text("help_text_pages"));
        play.Run("click help_button_back", "wait 1");
        Assert.Equal("pause", play.View);
        // After quitting the level, help is opened from settings, and its back button returns to
        // settings.
        play.Run("click pause_button_quit", "wait 0.6", "click pause_button_quit_confirm", "wait 1", "click levels_button_back", "wait 1",
            "click main_button_settings", "wait 1", "click settings_button_help", "wait 1", "click help_button_back", "wait 1");
        Assert.Equal("settings", play.View);
        // The help has been gone through once, so Play now goes straight to loading.
        play.Run("click settings_button_back", "wait 1", "click main_button_start", "wait 1", "click levels_button_play", "wait 0.6");
        Assert.Equal("loading", play.View);
    }

    [Fact]
    public void Levels_GridOfLockedWonAndCrownedSelectsASlot()
    {
        // After winning level 1 and going back, slot 1 shows its first child and holds the
        // selector as its last child, slot 2 is locked, and the grid is scrolled to the top.
        var play = new Play().ToGame().Win();
        play.Run("click win_button_back", "wait 1");
        var slot1 = Play.Find("slot_1").transform;
        Assert.True(slot1.GetChild(0).gameObject.activeSelf);
        Assert.Equal("level_selector", slot1.GetChild(slot1.childCount - 1).name);
        Assert.Equal("lock", Play.Find("slot_2").transform.GetChild(0).name);
        Assert.Equal(1f, play.Ui.view_levels_grid_scroll.verticalNormalizedPosition);
        // Level 1 was won quickly with no misses, so it shows the gold time medal and the crown.
        Assert.Equal("medal_time_gold", Play.Sprite("levels_icon_medal_time"));
        Assert.NotNull(Play.Find("levels_icon_crown"));

        // Selecting level 3 shows its label and author, a null time medal and no crown, and moves
        // the selector to slot 3.
        play.Run("click slot_3");
        Assert.Equal("Level 3", Play.Text("levels_text_level"));
        Assert.Equal("Another Artist", Play.Text("levels_text_author"));
        Assert.Equal("medal_time_null", Play.Sprite("levels_icon_medal_time"));
        Assert.Null(Play.Find("levels_icon_crown"));
        Assert.Equal("slot_3", Play.Find("level_selector").transform.parent.name);
    }

    [Fact]
    public void Credits_OpenCloseLinksAndDownload()
    {
        var play = new Play().ToLevels();
        // Opening the credits shows the license and source buttons, and each button prints its
        // link.
        play.Run("click levels_button_credits", "wait 0.6");
        Assert.Contains("[url] https://creativecommons.org/licenses/by/4.0/", play.Run("click levels_button_license"));
        Assert.Contains("[url] https://example.org/pictures/1", play.Run("click levels_button_source"));
        // Download writes level_1.png into the data folder and reports it in a modal; the file
        // decodes as an image 720 pixels wide.
        play.Run("click levels_button_download", "wait 0.6");
        Assert.Equal("The picture was saved", Play.Text("modal_text_message"));
        var png = File.ReadAllBytes(Path.Combine(play.DataPath, "level_1.png"));
        var texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Assert.True(texture.LoadImage(png));
        Assert.Equal(720, texture.width);
        // Closing the credits brings back the credits button and removes the link buttons.
        play.Run("click modal_button_ok", "wait 0.6", "click levels_button_credits_close", "wait 0.6");
        Assert.NotNull(Play.Find("levels_button_credits"));
        Assert.Null(Play.Find("levels_button_license"));
    }

    [Fact]
    public void Loading_LabelTipPicturesThenGame()
    {
        var play = new Play().ToLevels();
        // Level 2 is chosen, then Play runs the forced help through its four pages and exits to
        // loading.
        play.Run("click slot_2", "click levels_button_play", "wait 0.6", "click help_button_r", "wait 0.6", "click help_button_r", "wait 0.6",
            "click help_button_r", "wait 0.6", "click help_button_exit", "wait 0.6");
        Assert.Equal("loading", play.View);
        Assert.Equal("LEVEL 2", Play.Text("loading_text_level"));
        // The tip shown is one of the ten localized loading_tip terms.
        var tips = Enumerable.Range(1, 10).Select(i => LocalizationManager.GetTermTranslation("loading_tip_" + i));
        Assert.Contains(Play.Text("loading_text_tip"), tips);
        // The difference marks are placed while loading, so hit b_2 already sits at (200, 300).
        var hit = ((RectTransform)play.Ui.view_game_hit_b_2.transform).anchoredPosition;
        Assert.Equal((200f, 300f), (Round(hit.x), Round(hit.y)));
        // Loading ends within 2.1 s of exit (0.6 + 1.5), and the game then shows picture B, 720
        // pixels wide.
        play.Run("wait 1.5");
        Assert.Equal("game", play.View);
        Assert.Equal(720, play.Ui.view_game_image_b.sprite.texture.width);
    }

    [Fact]
    public void Game_HitMissHintsTimerZoomAndDebugKeys()
    {
        var play = new Play().ToGame();
        // Tap(100, 400) touches the screen at (280, 1505), inside picture A, and hits difference
        // 1: its show trigger fires and its hit icon appears.
        Assert.Contains("[audio] sfx_hit_1", play.Run(Play.Tap(100, 400)));
        Assert.Equal("trigger show", play.Ui.view_game_hit_b_1.GetComponent<Animator>().state);
        Assert.NotNull(Play.Find("game_icon_hit_1"));

        // Tap(360, 20) touches (540, 1125) and misses, so it sounds, vibrates and removes the
        // third life icon. The miss mark on picture B is placed from the centre of the 720 × 510
        // picture: (360 − 360, 20 − 255) = (0, −235).
        var miss = play.Run(Play.Tap(360, 20));
        Assert.Contains("[audio] sfx_miss", miss);
        Assert.Contains("[vibrate]", miss);
        Assert.Null(Play.Find("game_icon_life_3"));
        var mark = ((RectTransform)play.Ui.view_game_miss_b.transform).anchoredPosition;
        Assert.Equal((0f, -235f), (Round(mark.x), Round(mark.y)));

        // A hint sets the button to two remaining. A second click straight away finds the button
        // not interactable, and after one second the button works again.
        Assert.Contains("[audio] sfx_hint", play.Run("click game_button_hints"));
        Assert.Equal("button_hints_2", Play.Sprite("game_button_hints"));
        Assert.Contains("[host] no active, interactable button", play.Run("click game_button_hints"));
        play.Run("wait 1");
        Assert.Contains("[audio] sfx_hint", play.Run("click game_button_hints"));

        // The clock sound first plays after 55 s and by 65 s into the round, and the time icon
        // tilts.
        Assert.DoesNotContain("sfx_clock", play.Run("wait 55"));
        Assert.Contains("sfx_clock", play.Run("wait 10"));
        Assert.Equal("trigger tilt", play.Ui.view_game_icon_time_animator.state);

        // Two fingers start 60 px apart and spread to 220 px, which is far enough to reach the
        // 100% zoom limit.
        play.Run("touch 0 began 540 1360", "touch 0 stationary 540 1360 1 began 540 1300", "touch 0 moved 540 1440 1 moved 540 1220");
        Assert.Equal("100%", Play.Text("game_text_zoom"));

        // Both fingers lift, then the debug keys are used: Q hits the next difference, W takes a
        // hint and E misses.
        Assert.Contains("[audio] sfx_hit_2", play.Run("touch 0 ended 540 1440 1 ended 540 1220", "key Q"));
        Assert.Contains("[audio] sfx_hint", play.Run("key W"));
        Assert.Contains("[audio] sfx_miss", play.Run("key E"));
    }

    [Fact]
    public void Pause_ResumeRestoresMarksHelpTogglesAndQuitLevel()
    {
        var play = new Play().ToGame();
        // Difference 1 is found before pausing, so the resume has a mark to restore.
        play.Run(Play.Tap(100, 400));
        play.Run("click game_button_pause", "wait 1");
        Assert.Equal("pause", play.View);
        play.Run("click pause_button_vibration");
        Assert.Equal("button_vibration_off", Play.Sprite("pause_button_vibration"));
        // On resume, found marks return to their shown idle state and unfound ones stay hidden;
        // vibration turned off in pause stays off in the game.
        play.Run("click pause_button_resume", "wait 1");
        Assert.Equal("game", play.View);
        Assert.Equal("game_hit_show_idle", play.Ui.view_game_hit_a_1.GetComponent<Animator>().state);
        Assert.Equal("game_hit_hidden", play.Ui.view_game_hit_a_2.GetComponent<Animator>().state);
        Assert.DoesNotContain("[vibrate]", play.Run(Play.Tap(360, 20)));

        // Cancel keeps the pause open, and confirm returns to the levels grid.
        play.Run("click game_button_pause", "wait 1", "click pause_button_quit", "wait 0.6", "click pause_button_quit_cancel", "wait 0.6");
        Assert.NotNull(Play.Find("pause_button_resume"));
        play.Run("click pause_button_quit", "wait 0.6", "click pause_button_quit_confirm", "wait 1");
        Assert.Equal("levels", play.View);
    }

    [Fact]
    public void Win_MedalsSavedUnlockNextAndBack()
    {
        var play = new Play().ToGame();
        // One miss and one hint come before the win; the 1.2 s wait lets the hint finish.
        play.Run(Play.Tap(360, 20));
        play.Run("click game_button_hints", "wait 1.2");
        play.Win();
        Assert.Equal("win", play.View);
        // One miss gives silver for lives, saved as 2, and one hint gives silver for hints. The
        // quick round keeps gold time, and there is no crown and no prize.
        Assert.Equal("medal_lives_silver", Play.Sprite("win_icon_medal_lives"));
        Assert.Equal("medal_time_gold", Play.Sprite("win_icon_medal_time"));
        Assert.Equal("medal_hints_silver", Play.Sprite("win_icon_medal_hints"));
        Assert.Equal(0f, play.Ui.view_win_icon_crown.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, PlayerPrefs.GetInt("data_level_unlocked_1"));
        Assert.Equal(2, PlayerPrefs.GetInt("data_level_result_lives_1"));
        Assert.Equal(0, PlayerPrefs.GetInt("data_level_prize_1"));

        // Play goes to the next level; winning it with no misses or hints shows the crown and
        // saves the prize.
        play.Run("click win_button_play", "wait 0.6");
        Assert.Equal("LEVEL 2", Play.Text("loading_text_level"));
        play.Then("wait 2").Win();
        Assert.Equal(1f, play.Ui.view_win_icon_crown.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, PlayerPrefs.GetInt("data_level_prize_2"));
        play.Run("click win_button_back", "wait 1");
        Assert.Equal("levels", play.View);
        // Two of the three levels are now won.
        Assert.Equal("2/3", Play.Text("levels_text_levels"));
    }

    [Fact]
    public void Lose_RetrySkipAndBack()
    {
        // Lose uses three misses. Retry reloads level 1, skip loads level 2 and back returns to
        // the grid; none of the losses unlocks level 1.
        var play = new Play().ToGame().Lose();
        Assert.Equal("lose", play.View);
        play.Run("click lose_button_retry", "wait 0.6");
        Assert.Equal("LEVEL 1", Play.Text("loading_text_level"));
        play.Then("wait 2").Lose().Run("click lose_button_skip", "wait 0.6");
        Assert.Equal("LEVEL 2", Play.Text("loading_text_level"));
        play.Then("wait 2").Lose().Run("click lose_button_back", "wait 1");
        Assert.Equal("levels", play.View);
        Assert.Equal(0, PlayerPrefs.GetInt("data_level_unlocked_1"));
    }

    [Fact]
    public void Rating_LikeRateRatedThenNoMorePrompts()
    {
        var play = new Play();
        // Lowering the trigger to one level makes the first return to the grid ask for a rating.
        play.Get<PromoController>().rateTriggerLevels = 1;
        play.ToGame().Win().Run("click win_button_back", "wait 1.5");
        Assert.Equal("Do you like the game?", Play.Text("modal_text_message"));
        // Yes to liking leads to the rate request; yes there opens the store and shows thanks, and
        // OK closes the modal.
        play.Run("click modal_button_yes", "wait 0.6");
        Assert.StartsWith("Please rate the game", Play.Text("modal_text_message"));
        Assert.Contains("[url] market://details?id=com.example.spotthedifferences", play.Run("click modal_button_yes", "wait 0.6"));
        Assert.Equal("Thank you!", Play.Text("modal_text_message"));
        play.Run("click modal_button_ok", "wait 0.6");
        Assert.Null(Play.Find("modal"));

        // Once the game is rated, a later return to the grid shows no prompt.
        play.ToGame().Win().Run("click win_button_back", "wait 1.5");
        Assert.Null(Play.Find("modal"));
    }

    [Fact]
    public void Ads_InterstitialOnTheFirstRoundThenEveryFewLevels()
    {
        // The first Play-next after a win shows an interstitial; the following back to the grid
        // does not.
        var play = new Play().ToGame().Win();
        Assert.Contains("[ad] interstitial ADMOB_INTERSTITIAL_UNIT_ID", play.Run("click win_button_play"));
        play.Then("wait 2.5").Win();
        Assert.DoesNotContain("[ad] interstitial", play.Run("click win_button_back"));
    }

    [Fact]
    public void BackKey_PressesTheScreensBackButton()
    {
        // Escape clicks the back button of the screen on top: first settings back to main, then
        // main's quit, then the quit confirm's cancel.
        var play = new Play().ToMain();
        play.Run("click main_button_settings", "wait 1", "key Escape", "wait 1");
        Assert.Equal("main", play.View);
        play.Run("key Escape", "wait 0.6");
        Assert.NotNull(Play.Find("main_button_quit_confirm"));
        play.Run("key Escape", "wait 0.6");
        Assert.NotNull(Play.Find("main_button_quit"));
    }

    [Fact]
    public void Screen_ChangeMatchesCanvasesEnlargesButtonsAndMovesDifferences()
    {
        // The screen changes to 1200 × 1920. The differences are moved, the front canvas matches
        // height fully, and picture points scale by 840/720, so hit a_1 at x 100 moves to about
        // 116.667.
        var play = new Play().ToGame();
        var printed = play.Run("screen 1200 1920 400");
        Assert.Contains("UiDiffsRepositioner", printed);
        Assert.Equal(1f, Play.Find("ui_front").GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(840f * 100 / 720, ((RectTransform)play.Ui.view_game_hit_a_1.transform).anchoredPosition.x, 3);
        // A touch at (296, 1505) now lands on difference 1.
        Assert.Contains("sfx_hit_1", play.Run("touch 0 began 296 1505", "touch 0 ended 296 1505"));

        // A smaller 480 × 800 screen enlarges the settings buttons to 1.33, while the main start
        // button stays at 1.
        Assert.Contains("adapted buttons", play.Run("screen 480 800 240"));
        Assert.Equal(1.33f, play.Ui.view_settings_button_sfx.transform.localScale.x);
        Assert.Equal(1f, play.Ui.view_main_button_start.transform.localScale.x);
    }

    [Fact]
    public void DebugScreenshot_AfterHoldingTheHiddenButton()
    {
        var play = new Play().ToMain();
        // Holding the hidden button for 4.5 s saves nothing; holding it for 5.1 s saves a
        // full-screen 1080 × 1920 PNG in the data folder.
        play.Run("down debug_screenshot", "wait 4.5", "up debug_screenshot", "wait 1");
        var file = Path.Combine(play.DataPath, "1080x1920.png");
        Assert.False(File.Exists(file));
        Assert.Contains("[Screenshot Helper] Screenshot (1080,1920) saved as 1080x1920.png", play.Run("down debug_screenshot", "wait 5.1"));
        var texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
        Assert.True(texture.LoadImage(File.ReadAllBytes(file)));
        Assert.Equal(1920, texture.height);
    }

    [Fact]
    public void Library_LocalizationTermsShotSizeAndTag()
    {
        // Built only for the scene and language setup it performs.
        new Play();
        var terms = typeof(ScriptLocalization).GetProperties();
        // Each of the 24 localization terms must resolve to non-empty text in each of the six
        // languages.
        Assert.Equal(24, terms.Length);
        foreach (var lang in new[] { "en-US", "es", "ru", "de", "fr", "pt" })
        {
            LocalizationManager.CurrentLanguageCode = lang;
            Assert.All(terms, t => Assert.False(string.IsNullOrEmpty((string)t.GetValue(null)), lang + " " + t.Name));
        }
        LocalizationManager.CurrentLanguageCode = "fr";
        Assert.Equal("Niveau", ScriptLocalization.levels_selected);

        // ShotSize round-trips through XML with width as an attribute and keeps its label; its
        // file name base and its text both give width by height.
        var serializer = new XmlSerializer(typeof(ShotSize));
        var text = new StringWriter();
        serializer.Serialize(text, new ShotSize(720, 1280) { label = "phone" });
        Assert.Contains("width=\"720\"", text.ToString());
        var back = (ShotSize)serializer.Deserialize(new StringReader(text.ToString()));
        Assert.Equal("phone", back.label);
        Assert.Equal("720x1280", back.GetFileNameBase());
        Assert.Equal("(720,1280)", back.ToString());
        // Warnings are printed with a [warning] tag and the helper's prefix.
        Assert.Contains("[warning] [Screenshot Helper] low", Play.Printed(() => SSHDebug.LogWarning("low")));
    }
}
