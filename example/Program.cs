using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then reads the player's commands from standard input, one a line,
/// until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        var host = new Host();
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            host.Run(line);
        }
        PlayerPrefs.Save();
    }
}
