/*
 * Checks the rules, thresholds and fallbacks that the player-level tests rest on. These include
 * saved data and first-run seeding, level XML reading, results that only improve, and medal marks.
 * They also cover choosing the next level, ad and rating triggers, grid scroll positions, and the
 * tap, pan, zoom and swipe limits. Most tests drive the game with host commands through Play;
 * others call controllers taken from the built scene directly, and one reads a private field by
 * reflection to tell ad requests apart.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LogicController;

/// <summary>The rules, branches and error paths that the jobs rest on, in the scene the start builds.</summary>
public class RuleTests
{
    /// <summary>
    /// Joins copies with newlines; Play.Run splits each command on newlines, so Repeat("wait 1", 3)
    /// runs three waits.
    /// </summary>
    static string Repeat(string command, int times) => string.Join("\n", Enumerable.Repeat(command, times));

    [Fact]
    public void Data_DefaultsSeededOnlyOnAnInstallsFirstRun()
    {
        // A new install reports a first run.
        var play = new Play();
        Assert.True(play.Get<DataController>().GetFlagFirstRun());
        play.Get<DataController>().SaveSettingSfx(false);
        // A changed sfx setting and an older app_version are written before the restart.
        PlayerPrefs.SetString("app_version", "0.9.0");
        PlayerPrefs.Save();

        // The restart is not a first run, keeps the sfx setting and stores version 1.0.0, so
        // defaults are not seeded over saved data.
        var upgraded = new Play(play);
        Assert.False(upgraded.Get<DataController>().GetFlagFirstRun());
        Assert.False(upgraded.Get<DataController>().GetSettingSfx());
        Assert.Equal("1.0.0", PlayerPrefs.GetString("app_version"));
    }

    [Fact]
    public void Data_GridResultsAndLowestLockedIdWithItsFallBack()
    {
        var data = new Play().Get<DataController>();
        // Level 2 is saved twice, the second time with worse results. The stored results keep the
        // better ones, level 2's grid entry becomes 2, one level counts as unlocked, and total
        // hints read 4.
        data.SaveGameResult(2, true, Results.Gold, Results.Silver, Results.Gold, true, 4);
        data.SaveGameResult(2, true, Results.Null, Results.Null, Results.Null, false, 0);
        data.LoadLevelsGridData();
        Assert.Equal(new[] { 0, 2, 0 }, data.GetLevelsGridData());
        Assert.Equal(1, data.GetDataLevelsUnlocked());
        Assert.Equal(4, data.GetDataTotalHints());
        var level = data.GetXMLLevelData(2);
        Assert.Equal((Results.Gold, Results.Silver, true), (level.GetResultLives(), level.GetResultTime(), level.GetResultPrize()));

        // With grid {0, 2, 0}, the lowest locked id is 1. After level 1 is set to 1, a search from
        // 2 finds 3. With {1, 0, 1}, a search from 3 finds nothing at or after it and falls back
        // to the locked level 2. With nothing locked, the answer is 0.
        Assert.Equal(1, data.GetLowestLockedId());
        data.UpdateLevelsGridData(1, 1);
        Assert.Equal(3, data.GetLowestLockedId(2, 3));
        data.UpdateLevelsGridData(3, 1);
        data.UpdateLevelsGridData(2, 0);
        Assert.Equal(2, data.GetLowestLockedId(3, 3));
        data.UpdateLevelsGridData(2, 1);
        Assert.Equal(0, data.GetLowestLockedId());
    }

    [Fact]
    public void Data_LevelXmlReads()
    {
        var data = new Play().Get<DataController>();
        // The level data holds three levels, and id 0 reads as level 1.
        Assert.Equal(3, data.GetDataTotalLevels());
        Assert.Equal(1, data.GetXMLLevelData(0).GetLevelId());
        var level = data.GetXMLLevelData(3);
        Assert.Equal("Another Artist", level.GetCreditsAuthor());
        Assert.Equal("https://example.org/pictures/3", level.GetCreditsSource());
        // Differences are read under a culture that uses a comma as its decimal separator and
        // still parse as 150.5, so reading does not depend on the current culture. The culture is
        // restored before the asserts.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var diffs = data.GetXMLLevelDifferences(3);
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(5, diffs.Count);
        Assert.Equal((150.5f, 200f), (diffs[0].x, diffs[0].y));
        // An id past the last level throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => data.GetXMLLevelData(4));
    }

    [Fact]
    public void LevelData_ResultsAndPrizeOnlyImprove()
    {
        // Results only rise: lives stays Silver against Bronze, time rises from Null to Bronze,
        // hints stays Gold against Silver, and a won prize is not taken back.
        var level = new LevelData(1, false, "a", "l", "s", Results.Silver, Results.Null, Results.Gold, false);
        level.SetResultLives(Results.Bronze);
        level.SetResultTime(Results.Bronze);
        level.SetResultHints(Results.Silver);
        level.SetResultPrize(true);
        level.SetResultPrize(false);
        Assert.Equal((Results.Silver, Results.Bronze, Results.Gold, true), (level.GetResultLives(), level.GetResultTime(), level.GetResultHints(), level.GetResultPrize()));
    }

    [Fact]
    public void Round_TimeMedalsByTheTwoMarks()
    {
        // A round lasting past 61 s gets a silver time medal; the next level, played past 120 s,
        // gets bronze.
        var play = new Play().ToGame().Then("wait 61").Win();
        Assert.Equal("medal_time_silver", Play.Sprite("win_icon_medal_time"));
        play.Run("click win_button_play", "wait 2.5", "wait 120");
        play.Win();
        Assert.Equal("medal_time_bronze", Play.Sprite("win_icon_medal_time"));
    }

    [Fact]
    public void Round_HintsRunOutAndTheirMedals()
    {
        var play = new Play().ToGame();
        // Three hints, each 1.1 s apart to clear the one-second wait, use them all up: the button
        // shows 0 and is disabled, and the hints medal is bronze.
        play.Run(Repeat("click game_button_hints\nwait 1.1", 3));
        Assert.Equal("button_hints_0", Play.Sprite("game_button_hints"));
        Assert.False(play.Ui.view_game_button_hints.GetComponent<Button>().interactable);
        play.Win();
        Assert.Equal("medal_hints_bronze", Play.Sprite("win_icon_medal_hints"));

        var endless = new Play();
        // With endlessHints set before the round, the button stays usable after a fourth hint, and
        // no hints medal is given.
        endless.Logic.endlessHints = true;
        endless.ToGame().Run(Repeat("click game_button_hints\nwait 1.1", 4));
        Assert.True(endless.Ui.view_game_button_hints.GetComponent<Button>().interactable);
        endless.Win();
        Assert.Equal("medal_hints_null", Play.Sprite("win_icon_medal_hints"));
    }

    [Fact]
    public void Round_NextLevelSkipsWonLevelsAndTheLastHasNoNext()
    {
        // Level 2 is won first, then level 1; next from level 1 skips the won level 2 and loads
        // level 3.
        var play = new Play().ToLevels().Then("click slot_2").ToGame().Win();
        play.Run("click win_button_back", "wait 1", "click slot_1");
        play.ToGame().Win().Run("click win_button_play", "wait 0.6");
        Assert.Equal("LEVEL 3", Play.Text("loading_text_level"));
        play.Then("wait 2").Win();
        // The last level has no next, so Play on the win view and Skip on the lose view are not
        // interactable, and clicking Skip finds no active button.
        Assert.False(play.Ui.view_win_button_play.IsInteractable());
        play.Run("click win_button_back", "wait 1");
        play.ToGame().Lose();
        Assert.False(play.Ui.view_lose_button_skip.IsInteractable());
        Assert.Contains("no active, interactable button", play.Run("click lose_button_skip"));
    }

    [Fact]
    public void Ads_LevelAndTimeTriggersWithOneRequestOutstanding()
    {
        // A short wait lets the controller start; a second request while the first is still held
        // keeps the same ad object.
        var play = new Play().Then("wait 0.1");
        var ads = play.Get<AdsController>();
        var adLevel = typeof(AdsController).GetField("adLevel", BindingFlags.NonPublic | BindingFlags.Instance);
        var first = adLevel.GetValue(ads);
        ads.AdLevelRequest();
        Assert.Same(first, adLevel.GetValue(ads));

        // One level check makes the ad showable; after the ad is shown, two more checks are not
        // enough to show it again.
        ads.AdLevelCheck();
        Assert.Contains("[ad] interstitial", Play.Printed(ads.AdLevelShow));
        ads.AdLevelCheck();
        ads.AdLevelCheck();
        Assert.DoesNotContain("[ad]", Play.Printed(ads.AdLevelShow));
        // A new request after a show replaces the ad object.
        ads.AdLevelRequest();
        Assert.NotSame(first, adLevel.GetValue(ads));
        // After 300 s the time trigger lets a single check show the ad; a fresh request followed
        // by one check then shows nothing.
        play.Run("wait 300");
        ads.AdLevelCheck();
        Assert.Contains("[ad] interstitial", Play.Printed(ads.AdLevelShow));
        ads.AdLevelRequest();
        ads.AdLevelCheck();
        Assert.DoesNotContain("[ad]", Play.Printed(ads.AdLevelShow));
    }

    [Fact]
    public void Promo_CountdownByLevelsAndTimeSurvivesRestartsUntilRated()
    {
        var play = new Play();
        var promo = play.Get<PromoController>();
        // Rating is due after two levels or 100 s. Each ShouldRate call counts down one level, so
        // the second call answers true.
        promo.rateTriggerLevels = 2;
        promo.rateTriggerTime = 100;
        play.Run("wait 0.1");
        var data = play.Get<DataController>();
        Assert.False(promo.ShouldRate());
        Assert.True(promo.ShouldRate());

        // A dislike saves the response, counts one dislike and resets the level countdown to 2;
        // after 101 s, the time trigger answers true anyway.
        promo.ModalLikeResponse(false);
        Assert.Equal(("dislike", 1, 2), (data.GetDataRateResponse(), data.GetDataRateCurrentDislikes(), data.GetDataRateLeftLevels()));
        play.Run("wait 101");
        Assert.True(promo.ShouldRate());

        // After one decline of the rate request the modal is still allowed; the second decline
        // stops it, with two messages counted.
        promo.ModalRateResponse(false);
        Assert.True(promo.ShouldShowRateModal());
        promo.ModalRateResponse(false);
        Assert.False(promo.ShouldShowRateModal());
        Assert.Equal(2, data.GetDataRateCurrentRateMsgs());

        // The countdown is saved, so a restart continues it; opening the store marks the game
        // rated and ends the prompts.
        var again = new Play(play);
        var promoAgain = again.Get<PromoController>();
        again.Run("wait 0.1");
        Assert.False(promoAgain.ShouldRate());
        Assert.True(promoAgain.ShouldRate());
        Assert.Contains("[url] market://", Play.Printed(promoAgain.RateApp));
        Assert.False(promoAgain.ShouldRate());
    }

    [Fact]
    public void Promo_DislikeShowsSorryAndLikeOpensTheStoreOnceAskedEnough()
    {
        var play = new Play();
        play.Get<PromoController>().rateTriggerLevels = 1;
        // Answering no to liking shows the sorry message with an OK button.
        play.ToGame().Win().Run("click win_button_back", "wait 1.5", "click modal_button_no", "wait 0.6");
        Assert.Equal("Sorry to hear that. We will keep improving it.", Play.Text("modal_text_message"));
        Assert.NotNull(Play.Find("modal_button_ok"));

        // With two rate messages already counted, the next yes to liking opens the store directly
        // and closes the modal. The return to the grid after a lost round also prompts.
        play.Get<DataController>().SaveDataRateCurrentRateMsgs(2);
        play.Run("click modal_button_ok", "wait 0.6");
        play.ToGame().Lose().Run("click lose_button_back", "wait 1.5");
        Assert.Contains("[url] market://", play.Run("click modal_button_yes", "wait 0.6"));
        Assert.Null(Play.Find("modal"));
    }

    [Fact]
    public void Grid_CellsVisibleCellsAndScrollPositions()
    {
        var play = new Play().ToMain().Then("click main_button_settings", "wait 1", "click color_5", "click settings_button_back", "wait 1",
            "click main_button_settings", "wait 1");
        // Reopening settings after choosing colour 5 scrolls the colour grid to 2/7, the position
        // given for column 3. Positions stay between 0 and 1: the first cells and the random entry
        // (id 0) give 0, and the last cell gives 1.
        var colours = play.Ui.view_settings_colors_grid.GetComponent<UiGridController>();
        Assert.True(colours.IsReady());
        Assert.Equal(3, colours.GetColumnFromId(5));
        Assert.Equal(2 / 7f, play.Ui.view_settings_colors_grid_scroll.horizontalNormalizedPosition, 4);
        Assert.Equal(0f, colours.GetHorizontalNormalizedPosition(2));
        Assert.Equal(1f, colours.GetHorizontalNormalizedPosition(23));
        Assert.Equal(0f, colours.GetHorizontalNormalizedPosition(0));

        play.Run("click settings_button_back", "wait 1", "click main_button_start", "wait 1");
        var levels = play.Ui.view_levels_grid.GetComponent<UiGridController>();
        // In the levels grid, level 3 gives the top (1), id 4 gives 2/3 and id 10 gives the bottom
        // (0).
        Assert.Equal(1f, levels.GetVerticalNormalizedPosition(3));
        Assert.Equal(2 / 3f, levels.GetVerticalNormalizedPosition(4), 4);
        Assert.Equal(0f, levels.GetVerticalNormalizedPosition(10));
    }

    [Fact]
    public void Input_TapAgainstPanByTimeAndDistance()
    {
        var play = new Play().ToGame();
        // A press held for 13 stationary frames is not a tap, and neither is one that ends 70 px
        // away; one that ends 50 px away still counts and hits difference 1. Tapping the found
        // difference again is a miss. A touch at height 1850, above picture A (1105 to 1615), does
        // nothing.
        Assert.DoesNotContain("sfx", play.Run(("touch 0 began 280 1505\n" + Repeat("touch 0 stationary 280 1505", 13) + "\ntouch 0 ended 280 1505")));
        Assert.DoesNotContain("sfx", play.Run("touch 0 began 280 1505", "touch 0 ended 350 1505"));
        Assert.Contains("sfx_hit_1", play.Run("touch 0 began 280 1505", "touch 0 ended 330 1505"));
        Assert.Contains("sfx_miss", play.Run(Play.Tap(100, 400)));
        Assert.DoesNotContain("sfx", play.Run("touch 0 began 540 1850", "touch 0 ended 540 1850"));
    }

    [Fact]
    public void Input_ZoomClampedAndALiftedFingerHandsOverToPan()
    {
        var play = new Play().ToGame();
        // Fingers 60 px apart spread to 80 px give 16%. Pinched to 10 px, the zoom stops at 0%;
        // spread to 300 px, it stops at 100%, where picture A is scaled to 1.6.
        play.Run("touch 0 began 540 1360", "touch 0 stationary 540 1360 1 began 540 1300", "touch 0 moved 540 1370 1 moved 540 1290");
        Assert.Equal("16%", Play.Text("game_text_zoom"));
        play.Run("touch 0 moved 540 1330 1 moved 540 1320");
        Assert.Equal("0%", Play.Text("game_text_zoom"));
        play.Run("touch 0 moved 540 1500 1 moved 540 1200");
        Assert.Equal("100%", Play.Text("game_text_zoom"));
        Assert.Equal(1.6f, play.Ui.view_game_image_a.transform.localScale.x, 4);

        // When finger 0 lifts, finger 1 carries on as a pan and moves picture B's scroll to about
        // (0.66, 0.58).
        play.Run("touch 0 ended 540 1500 1 stationary 540 1200", "touch 1 moved 500 1180");
        var position = play.Ui.view_game_mask_b_scroll.normalizedPosition;
        Assert.Equal((0.66f, 0.58f), ((float)Math.Round(position.x, 2), (float)Math.Round(position.y, 2)));
    }

    [Fact]
    public void Ui_HelpPagerResultsAndColourIdsOutOfRangeFallBackToRandom()
    {
        var ui = new Play().ToMain().Ui;
        // After the help view is reset, the pager returns 0, then 1, 1, 1 and 2 for four forward
        // calls, then 1.
        ui.StateHelpResetView(false);
        Assert.Equal(0, ui.StateHelpPager(false, false));
        Assert.Equal(new[] { 1, 1, 1, 2 }, Enumerable.Range(0, 4).Select(_ => ui.StateHelpPager(true, false)));
        Assert.Equal(1, ui.StateHelpPager(false, false));

        var grid = ui.view_settings_colors_grid.transform;
        // Id 24 selects its own cell; ids 25 and −1 fall back to the random cell.
        ui.StateSettingsSelectColor(24);
        Assert.Equal("color_24", grid.Find("color_24/color_selector").parent.name);
        ui.StateSettingsSelectColor(25);
        Assert.NotNull(grid.Find("color_random/color_selector"));
        ui.StateSettingsSelectColor(-1);
        Assert.NotNull(grid.Find("color_random/color_selector"));
    }

    [Fact]
    public void Audio_EffectGates()
    {
        var audio = new Play().ToMain().Get<AudioController>();
        // Hit sounds print their number. PlayButtonSfxInverse is silent while sfx is on and plays
        // the button sound once sfx is off. Turning sfx off silences the miss sound and a new
        // shimmer loop, while stopping a loop still prints.
        Assert.Contains("[audio] sfx_hit_3", Play.Printed(() => audio.PlaySfxHit(3)));
        Assert.Equal("", Play.Printed(audio.PlayButtonSfxInverse));
        audio.PlayLoopShimmer();
        audio.SetSfx(false);
        Assert.Equal("", Play.Printed(audio.PlaySfxMiss));
        Assert.Contains("[audio] sfx_button", Play.Printed(audio.PlayButtonSfxInverse));
        Assert.Contains("[audio] stop loop_shimmer", Play.Printed(audio.StopLoopShimmer));
        Assert.Equal("", Play.Printed(audio.PlayLoopShimmer));
    }

    [Fact]
    public void BackKey_TheLastSubscribedButtonAnswers()
    {
        var play = new Play().ToMain();
        var back = play.Get<BackButtonController>();
        string pressed = "";
        // Two buttons outside the scene record their presses in a string.
        var a = new GameObject("a").AddComponent<Button>();
        var b = new GameObject("b").AddComponent<Button>();
        a.onClick.AddListener(() => pressed += "a");
        b.onClick.AddListener(() => pressed += "b");
        // Escape presses the button subscribed last, b. Subscribing a again and then unsubscribing
        // it once leaves a on top, so the next Escape presses a. With both removed, Escape falls
        // back to main's quit.
        back.SuscribeButton(a);
        back.SuscribeButton(b);
        play.Run("key Escape");
        back.SuscribeButton(a);
        back.UnsuscribeButton(a);
        play.Run("key Escape");
        back.UnsuscribeButton(b);
        back.UnsuscribeButton(a);
        play.Run("key Escape", "wait 0.6");
        Assert.Equal("ba", pressed);
        Assert.NotNull(Play.Find("main_button_quit_confirm"));
    }

    [Fact]
    public void Hold_FiresOncePerPress()
    {
        var play = new Play().ToMain();
        // Holding for 11 s passes the threshold twice but still takes only one screenshot.
        var printed = play.Run("down debug_screenshot", "wait 11", "up debug_screenshot");
        Assert.Single(printed.Split("\n"), l => l.StartsWith("[screenshot]"));
    }

    [Fact]
    public void Swipe_OnePerTouchAndOnlyWhenQuick()
    {
        var play = new Play().ToLevels().Then("click levels_button_play", "wait 0.6");
        // One quick swipe turns one page, even across several moves. A drag after 13 still frames,
        // a two-finger drag and a swipe at height 1700 turn no page.
        play.Run("touch 0 began 700 900", "touch 0 moved 600 900", "touch 0 moved 400 900", "touch 0 moved 200 900", "touch 0 ended 200 900", "wait 0.6");
        Assert.Equal("2/4", Play.Text("help_text_pages"));
        play.Run(("touch 0 began 700 900\n" + Repeat("touch 0 stationary 700 900", 13) + "\ntouch 0 moved 400 900\ntouch 0 ended 400 900\nwait 0.6"));
        Assert.Equal("2/4", Play.Text("help_text_pages"));
        play.Run("touch 0 began 700 900 1 began 300 900", "touch 0 moved 400 900 1 moved 300 900", "wait 0.6");
        Assert.Equal("2/4", Play.Text("help_text_pages"));
        play.Run("touch 0 began 700 900", "touch 0 ended 700 900", "touch 0 began 700 1700", "touch 0 moved 400 1700", "touch 0 ended 400 1700", "wait 0.6");
        Assert.Equal("2/4", Play.Text("help_text_pages"));
    }
}
