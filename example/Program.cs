using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for one scene and no more. It loads the scene named by its
/// argument, creates what that scene holds, lets the game sign in frame by frame and prints what
/// the player would see.
/// </summary>
public static class Program
{
    private const string cTitleScene = "TitleMenu";

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Act1_Level_1";

        // the scene's own objects
        Application.loadedLevelName = scene;
        new GameObject("ReactUtility").AddComponent<ReactUtility>();
        if (scene != cTitleScene)
        {
            new GameObject("SceneScript").AddComponent<tSceneScript>();
        }

        // the scene's first script touches the game, which creates it from its prefab
        tGame game = tGame.Instance;
        Engine.Step();

        if (scene == cTitleScene)
        {
            // the title's sign-in button
            game.fSignIn();
        }

        bool signedIn = Engine.Run(game.fSignedIn, 600);
        Engine.Step();

        if (!signedIn)
        {
            Console.WriteLine("Not signed in.");
            return 1;
        }

        tLevelStats stats = game.CurrentSceneStats ?? game.LevelTable.fGetLevelStats(game.Player.ActId, game.Player.LevelId);
        Console.WriteLine("User: " + game.GameServer.fGetUserId());
        Console.WriteLine("Level: " + stats.fGetLocalizedTitle());
        Console.WriteLine("Goals: " + stats.GoalGems + " gems, " + stats.GoalTime + " s");
        Console.WriteLine("Next life in: " + (game.TimeToNextLife ?? "full"));

        if (args.Length > 5)
        {
            // the level's end: its gameplay fills the scene script's results and starts the screen
            menuLevelComplete screen = new GameObject("LevelComplete").AddComponent<menuLevelComplete>();
            tSceneScript results = game.Scene;
            results.LevelTime = float.Parse(args[1], CultureInfo.InvariantCulture);
            results.GemCount = int.Parse(args[2]);
            int stars = int.Parse(args[3]);
            results.Star1Collected = stars > 0;
            results.Star2Collected = stars > 1;
            results.Star3Collected = stars > 2;
            results.ZCoinCollected = int.Parse(args[4]);
            results.ScoreTotal = int.Parse(args[5]);
            screen.fStartLevelComplete();
            Engine.Run(() => fField<UIButton>(screen, "mButtonNext").isEnabled, 5000);
            Console.WriteLine("Time: " + fField<UILabel>(screen, "playerTimeLabel").text);
            Console.WriteLine("Gems: " + fField<UILabel>(screen, "gemCounter").text);
            Console.WriteLine("Score: " + fField<UILabel>(screen, "scoreLabel").text);
            Console.WriteLine("Medal: " + fField<UILabel>(screen, "medalAwardedLabel").text);
        }

        Engine.Quit();
        return 0;
    }

    // a field of the screen, as the engine wired it
    private static T fField<T>(menuLevelComplete screen, string name)
    {
        return (T)typeof(menuLevelComplete).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
    }
}
