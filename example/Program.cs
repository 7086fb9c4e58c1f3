// The host's part, which the Unity engine plays in the real game: builds scene 0 (the menu) and
// scene 1 (the game) in code, as Unity's scene files would, runs the frames, and turns each typed
// line "x y" into a tap at that screen point, followed by some seconds of play.
using System;
using System.Globalization;
using UnityEngine;

Engine.levels = Scenes.levels;
Engine.Load(0);
Engine.Run(1);
for (string line; (line = Console.ReadLine()) != null;)
{
    var point = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (point.Length == 2 && float.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
        && float.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
    {
        Engine.Tap(x, y);
        Engine.Run(8);
    }
}

public static class Scenes
{
    public static readonly Action[] levels = { Menu, Game };

    public static void Menu()
    {
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MainMenu>();
        Tappable("Play", 140, 300);
        Tappable("Store", 140, 450);
    }

    public static void Game()
    {
        var logic = new GameObject("GameLogic");
        logic.AddComponent<AudioSource>();
        var main = logic.AddComponent<MainLogic>();
        main.cam = new GameObject("Main Camera").AddComponent<Camera>();
        main.spinSound = new AudioClip { name = "spin" };
        main.winSound = new AudioClip { name = "win" };
        main.payoutImage = new Texture { name = "payouts (blank placeholder)" };
        for (var i = 1; i <= 3; i++)
        {
            var reel = new GameObject("Spinner" + i);
            reel.AddComponent<AudioSource>();
            reel.AddComponent<SpinLogic>().stopSound = new AudioClip { name = "stop " + i };
        }
        foreach (var name in new[] { "Credits", "Winnings", "Bet" })
        {
            var label = new GameObject(name);
            label.AddComponent<GUIText>();
            label.AddComponent<TextLogic>();
        }
        Tappable("Less", 40, 720);
        Tappable("Spin", 190, 720);
        Tappable("More", 340, 720);
        new GameObject("AdManager").AddComponent<AdManager>();
    }

    private static void Tappable(string name, float x, float y)
    {
        var button = new GameObject(name) { tag = name };
        button.transform.position = new Vector3(x, y, 0);
        button.transform.localScale = new Vector3(100, 60, 1);
    }
}
