using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started as example/ starts it, in a data folder of its own, with the host's commands
/// and what the device printed.
/// </summary>
public class Play
{
    static readonly StringWriter output = new StringWriter();
    public readonly string DataPath;
    public readonly GameObject Main;
    readonly Host host = new Host();

    static Play() { Console.SetOut(output); }

    /// <summary>A new install, or a restart on the data of an earlier one.</summary>
    public Play(Play earlier = null)
    {
        DataPath = earlier?.DataPath ?? Directory.CreateTempSubdirectory("game").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
        Main = Scene.Build();
    }

    public bool Quit => host.Quit;

    /// <summary>Runs the commands, a line each, and returns what was printed meanwhile.</summary>
    public string Run(params string[] commands)
    {
        return Printed(() => { foreach (var c in commands.SelectMany(c => c.Split('\n'))) host.Run(c); });
    }

    /// <summary>What the action printed.</summary>
    public static string Printed(Action action)
    {
        int start = output.GetStringBuilder().Length;
        action();
        return output.ToString().Substring(start);
    }

    public Play Then(params string[] commands) { Run(commands); return this; }

    public T Get<T>() => Main.GetComponent<T>();
    public UiController Ui => Get<UiController>();
    public LogicController Logic => Get<LogicController>();
    public static GameObject Find(string name) => GameObject.Find(name);
    public static string Text(string name) => Find(name).GetComponent<Text>().text;
    public static string Sprite(string name) => Find(name).GetComponent<Image>().sprite.name;

    /// <summary>The view on screen, by its name.</summary>
    public string View => Engine.Roots.Where(r => r.name == "ui_back").Single().transform.GetChild(0).Cast<Transform>()
        .Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name).FirstOrDefault();

    public Play ToMain() { Run("wait 4"); return this; }
    public Play ToLevels() { ToMain().Run("click main_button_start", "wait 1"); return this; }

    /// <summary>Levels, Play, the forced help paged through, loading, the round running.</summary>
    public Play ToGame()
    {
        if (View != "levels") ToLevels();
        Run("click levels_button_play", "wait 0.6");
        if (View == "help") Run("click help_button_r", "wait 0.6", "click help_button_r", "wait 0.6", "click help_button_r", "wait 0.6", "click help_button_exit");
        Run("wait 2.5");
        return this;
    }

    /// <summary>The screen point of a picture point (720 x 510, origin bottom left).</summary>
    public static string Tap(float x, float y, bool pictureB = false)
    {
        return $"touch 0 began {180 + x} {(pictureB ? 405 : 1105) + y}\ntouch 0 ended {180 + x} {(pictureB ? 405 : 1105) + y}";
    }

    public Play Win() { Run("key Q", "key Q", "key Q", "key Q", "key Q", "wait 5"); return this; }
    public Play Lose() { Run("key E", "key E", "key E", "wait 4"); return this; }
}
