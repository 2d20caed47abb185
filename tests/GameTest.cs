using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world, and starts the game as a scene's first script would.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
    }

    /// <summary>
    /// Loads a scene with its objects (a level holds a scene script) and touches the game.
    /// </summary>
    protected static tGame fStart(string scene)
    {
        Application.loadedLevelName = scene;
        if (scene != "TitleMenu")
        {
            new GameObject("SceneScript").AddComponent<tSceneScript>();
        }
        return tGame.Instance;
    }

    /// <summary>
    /// Starts a level and runs frames until the game signed in, and one more.
    /// </summary>
    protected static tGame fSignIn(string scene = "Act1_Level_1")
    {
        tGame game = fStart(scene);
        Assert.True(Engine.Run(game.fSignedIn));
        Engine.Step();
        return game;
    }

    /// <summary>
    /// One of the menu framework's dialogs, by its field name.
    /// </summary>
    protected static T fMenu<T>(string field)
    {
        return (T)typeof(tMenuFramework).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tGame.Instance.MenuFramework);
    }

    /// <summary>
    /// A private field of a component, such as a label the engine wired.
    /// </summary>
    protected static T fField<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }
}
