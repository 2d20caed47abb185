using System;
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

        Engine.Quit();
        return 0;
    }
}
