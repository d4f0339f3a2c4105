// The start: plays the engine's part for the game. It loads the menu, presses the button for scene N
// (0 menu, 1 level one, 2 ski level), presses the title's start button in the ski level, runs the given
// seconds and prints, once a second, what a player would see.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        int scene = args.Length > 0 ? int.Parse(args[0]) : 0;
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 20;
        Scenes.Register();
        Host.LoadScene(0);
        MenuController menu = UnityEngine.Object.FindObjectOfType<MenuController>();
        if (scene == 1)
        {
            menu.OpenLevel1();
        }
        else if (scene == 2)
        {
            menu.OpenLevel2();
        }
        Host.Step();
        if (scene == 2)
        {
            UnityEngine.Object.FindObjectOfType<ZippyTerrain2DCameraFollow>().StartFollow();
        }
        for (int second = 1; second <= seconds; second++)
        {
            Host.Run(1);
            Console.WriteLine($"[{second,2} s] {Scenes.Describe()}");
        }
    }
}
