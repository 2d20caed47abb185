using UnityEngine;

/// <summary>
/// A level scene's script: its gameplay fills the results the level complete screen reads.
/// </summary>
public class tSceneScript : MonoBehaviour
{
    public int GemCount;
    // in seconds
    public float LevelTime;
    public int ScoreTotal;
    public bool HasGottenGoldBefore;
    public bool Star1Collected;
    public bool Star2Collected;
    public bool Star3Collected;
    public int ZCoinCollected;
    // the scene loaded after the level, if any
    public string EndLevelCutscene;

    protected void Start()
    {
        tGame.Instance.Scene = this;
    }

    public int fGetLevelGemCount()
    {
        return GemCount;
    }

    public float fGetLevelTime()
    {
        return LevelTime;
    }

    public int fGetScoreTotal()
    {
        return ScoreTotal;
    }

    public bool fGetHasGottenGoldBefore()
    {
        return HasGottenGoldBefore;
    }

    public bool fGetStar1Collected()
    {
        return Star1Collected;
    }

    public bool fGetStar2Collected()
    {
        return Star2Collected;
    }

    public bool fGetStar3Collected()
    {
        return Star3Collected;
    }

    public int fGetZCoinCollected()
    {
        return ZCoinCollected;
    }

    /// <summary>
    /// Whether an end cutscene is set.
    /// </summary>
    public bool fGetEndLevelCutscene()
    {
        return !string.IsNullOrEmpty(EndLevelCutscene);
    }

    public void fShowCutscene()
    {
        tGame.Instance.fLoadScene(EndLevelCutscene);
    }
}
