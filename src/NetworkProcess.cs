/*
 * Runs one-shot coroutine processes as components: CreateProcess adds one to a GameObject, and
 * RunCoroutine sets IsProcessing, runs the subclass's InternalCoroutine to its end, then clears
 * the flag and destroys the component. The generic form stores the parameters and calls Initialize
 * before that run.
 */
using System.Collections;

using UnityEngine;

public abstract class NetworkProcess : MonoBehaviour
{
    public static T CreateProcess<T>(GameObject owner) where T : NetworkProcess
    {
        return owner.AddComponent<T>();
    }

    protected abstract IEnumerator InternalCoroutine();

	public bool IsProcessing { get; private set; }

    public IEnumerator RunCoroutine()
    {
		Prepare();
		yield return StartCoroutine(InternalCoroutine());
		Cleanup();
    }

	private void Prepare()
	{
		IsProcessing = true;
	}

	private void Cleanup()
	{
		IsProcessing = false;
        Destroy(this);
	}
}

public abstract class NetworkProcess<TParams> : NetworkProcess
{
    protected TParams Parameters { get; set; }
    
    /// <summary>
    /// This hides the base method only for calls made through the generic type; through a
    /// NetworkProcess reference the base version still runs.
    /// </summary>
    public new IEnumerator RunCoroutine()
    {
        Debug.LogError("NetworkProcess<" + typeof(TParams) + "> must use RunCoroutine(" + typeof(TParams) + ")");
        yield return null;
    }

    public IEnumerator RunCoroutine(TParams parameters)
    {
        Parameters = parameters;
        Initialize();
        yield return StartCoroutine(base.RunCoroutine());
    }

    protected virtual void Initialize() { }
}
