using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the game singleton: the engine messages tGame overrides, and scene loading.
/// </summary>
public class tGameBase : MonoBehaviour
{
    // the operation of the last fLoadScene
    private AsyncOperation mLoad;

    public string SceneName
    {
        get { return Application.loadedLevelName; }
    }

    /// <summary>
    /// True while the load started by fLoadScene runs. It is read from the operation itself, so
    /// stopping the coroutines cannot leave it set.
    /// </summary>
    public bool Loading
    {
        get { return mLoad != null && !mLoad.isDone; }
    }

    protected virtual void Awake() { }

    protected virtual void Start() { }

    protected virtual void Update() { }

    protected virtual void OnApplicationPause(bool paused) { }

    protected virtual void OnApplicationQuit() { }

    public void fLoadScene(string name)
    {
        StartCoroutine(fCoroutineLoadScene(name));
    }

    public void fRestartScene()
    {
        fLoadScene(SceneName);
    }

    public void fStartArbitraryLoadCoroutine(IEnumerator coroutine)
    {
        StartCoroutine(coroutine);
    }

    private IEnumerator fCoroutineLoadScene(string name)
    {
        yield return (mLoad = Application.LoadLevelAsync(name));
    }
}
