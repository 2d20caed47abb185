/*
 * Runs the level-complete screen. fStartLevelComplete loads the level's results from the game
 * singletons, then the fBeginLevelCompleteTally coroutine reveals time, gems, stars and coins in
 * turn. Each stage waits on a completion flag set by its own coroutine, and each goal met raises
 * mGoalsAchieved through one of the guarded award methods. When that coroutine sets mTallyPoints,
 * Update counts the score up one step per frame, filling the medal meter, then awards the medal
 * tier that mGoalsAchieved reaches and unlocks the buttons. fSkipTally stops the coroutines and
 * reaches the same end state in one call, while the public panel and navigation methods set the
 * flags that TransitionMenuEnabled acts on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component behind the level-complete menu. Labels, containers, sprites, sliders and buttons are
/// used without null checks, so they must be assigned in the inspector; particle effects and audio
/// sources are tested before use and may be left empty.
/// </summary>
public class menuLevelComplete : MonoBehaviour
{
    /// <summary>
    /// Sprite names for the medal tiers; the first is the empty outline shown when no goal was met.
    /// fSetMedalGoal writes them to medalSprite and fAwardMedal reads medalSprite.spriteName back
    /// to choose text and sound, so the sprite name doubles as the record of the tier shown.
    /// </summary>
    private const string cNoMedalSprite = "medal_bronze_outline";

    private const string cBronzeMedalSprite = "medal_bronze";

    private const string cSilverMedalSprite = "medal_silver";

    private const string cGoldMedalSprite = "medal_gold";

    private const string cPlatinumMedalSprite = "medal_platinum";
    
    /// <summary>
    /// Pause in seconds before the first stage and after each one. This and the delays below are
    /// passed to WaitForSeconds, so they follow scaled game time.
    /// </summary>
    [WelteviaLayoutAttribute("Timing"),
     SerializeField]
    private float mDefaultStageDelay = 0.55f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mMedalAwardedDelay = 1f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mStarAwardedDelay = 0.5f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mZCoinAwardedDelay = 0.5f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mTimeBonusDelay = 1f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mGemBonusDelay = 1f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mStarBonusDelay = 1f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mZCoinBonusDelay = 1f;

    [WelteviaLayoutAttribute("Timing"), SerializeField]
    private float mZCoinDescriptionDelay = 1f;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel levelCompleteLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel levelCompleteLabelDrop;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel mBoostUnlockedLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel mBoostUnlockedLabelDrop;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel levelNameLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel levelNameLabelDrop;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel scoreLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel playerTimeLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel gemCounter;

    /// <summary>
    /// One-shot particle prefabs. Each is cloned with Instantiate at its anchor, 1 unit less on z,
    /// and an empty field only skips the effect.
    /// </summary>
    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem gemBonusEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem timeBonusEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem starBonusEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem starPickupEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem zCoinBonusEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mzCoinPickupEffect;

    /// <summary>
    /// Position source for the medal-appear effects; fSetMedalGoal reads its transform without a
    /// null check.
    /// </summary>
    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private GameObject medalEffectAnchor;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mBronzeMedalAppearEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mSilverMedalAppearEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mGoldMedalAppearEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mPlatinumMedalAppearEffect;

    [WelteviaLayoutAttribute("Effects"), SerializeField]
    private ParticleSystem mMedalGoalEffect;

    /// <summary>
    /// Bonus panels, hidden in Awake and shown by the matching award method when that goal is met.
    /// </summary>
    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject bonusTimeContainer;

    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject bonusGemContainer;

    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject bonusStarContainer;

    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject bonusZCoinContainer;

    /// <summary>
    /// Holds the medal result; fAwardMedal shows it when scoring ends.
    /// </summary>
    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject medalAwardedContainer;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel medalAwardedLabel;

    [WelteviaLayoutAttribute("Labels"), SerializeField]
    private UILabel medalAwardedDropLabel;

    /// <summary>
    /// Three star slots. Awake sets them to the outline sprite, and the star stages swap in the
    /// filled sprite for each star the scene reports.
    /// </summary>
    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite starIndicator1;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite starIndicator2;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite starIndicator3;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite medalSprite;

    [WelteviaLayoutAttribute("Buttons"), SerializeField]
    private UIButton mButtonReplay;

    [WelteviaLayoutAttribute("Buttons"), SerializeField]
    private UIButton mButtonNext;

    [WelteviaLayoutAttribute("Buttons"), SerializeField]
    private UIButton mFacebookButton;

    [WelteviaLayoutAttribute("Buttons"), SerializeField]
    private UIButton mSkipAllButton;

    /// <summary>
    /// Coin row, shown by fSetLevelStats only when mZCoinCollection holds; the five indicators
    /// below are lit in order up to zCoinsCollected.
    /// </summary>
    [WelteviaLayoutAttribute("Containers"), SerializeField]
    private GameObject mZCoinContainerObject;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite zCoinIndicator1;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite zCoinIndicator2;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite zCoinIndicator3;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite zCoinIndicator4;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite zCoinIndicator5;

    /// <summary>
    /// Four meter segments that fSetMeterValue fills one after another. Each holds 0 to 1: the
    /// score's share of its band between two medal thresholds.
    /// </summary>
    [WelteviaLayoutAttribute("Sliders"), SerializeField]
    private UISlider mBronzeSlider;

    [WelteviaLayoutAttribute("Sliders"), SerializeField]
    private UISlider mSilverSlider;

    [WelteviaLayoutAttribute("Sliders"), SerializeField]
    private UISlider mGoldSlider;

    [WelteviaLayoutAttribute("Sliders"), SerializeField]
    private UISlider mPlatinumSlider;

    /// <summary>
    /// Medal icons on the meter, hidden in Awake and shown by fSetMeterValue as the score passes
    /// each threshold.
    /// </summary>
    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite mBronzeMeterMedal;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite mSilverMeterMedal;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite mGoldMeterMedal;

    [WelteviaLayoutAttribute("Sprites"), SerializeField]
    private UISprite mPlatinumMeterMedal;

    /// <summary>
    /// Separate sources let tally ticks and celebrations sound at the same time. The tally loops
    /// start a clip only when their source is idle, so a clip is not restarted every frame.
    /// </summary>
    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mLevelCompleteAudioSource;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mAwardCelebrationAudioSource;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mGemTallyAudioSource;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mTimeTallyAudioSource;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mStarCelebrationAudioSource;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioSource mZCoinCelebrationAudioSource;

    /// <summary>
    /// Clips assigned to the sources at play time; fAwardMedal picks the medal clips by the tier's
    /// sprite.
    /// </summary>
    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mLevelCompleteAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mTimeBonusCelebrationAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mGemBonusCelebrationAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mStarBonusCelebrationAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mZCoinBonusCelebrationAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mMedalAwardedAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mMedalSilverAwardedAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mMedalGoldAwardedAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mMedalPlatinumAwardedAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mPointAddAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mGemTallyAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mTimeTallyAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mStarTallyAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mFinalStarTallyAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mZCoinTallyAudioClip;

    [WelteviaLayoutAttribute("Audio"), SerializeField]
    private AudioClip mFinalZCoinTallyAudioClip;

    /// <summary>
    /// The coin description panel and the three views that the challenge-select and friends-list
    /// methods switch between.
    /// </summary>
    [WelteviaLayoutAttribute("Other GameObjects"), SerializeField]
    private GameObject mZCoinDescriptionMenu;

    [WelteviaLayoutAttribute("Other GameObjects"), SerializeField]
    private GameObject mContainerChallengeSelect;

    [WelteviaLayoutAttribute("Other GameObjects"), SerializeField]
    private GameObject mContainerLevelCompleteStats;

    [WelteviaLayoutAttribute("Other GameObjects"), SerializeField]
    private GameObject mContainerFriendsList;

    /// <summary>
    /// AudioSource on this same GameObject, fetched in Awake and possibly absent; used for point
    /// ticks and the gem bonus sound.
    /// </summary>
    private AudioSource mAudioSource;

    /// <summary>
    /// fCountUpPoints uses the small step while fewer points than this remain, the medium step up
    /// to the medium threshold, and the large step above it.
    /// </summary>
    [WelteviaLayoutAttribute("Thresholds"), SerializeField]
    private int mSmallPointTallyThreshold = 25;

    [WelteviaLayoutAttribute("Thresholds"), SerializeField]
    private int mMediumPointTallyThreshold = 800;

    /// <summary>
    /// Per-frame step sizes for the score count. With the default thresholds (25 and 800), no step
    /// takes mPointsToAdd below zero. The medium step (24) is under the small threshold and the
    /// large step (103) is under the medium one, so the count lands exactly on the total.
    /// </summary>
    private int mSmallPointAdd = 1;

    private int mMediumPointAdd = 24;

    private int mLargePointAdd = 103;

    /// <summary>
    /// Goals met (time, gems, all stars, all five coins), each counted at most once through its
    /// received flag; fSetMedalGoal maps 0 to 4 onto the medal tiers.
    /// </summary>
    private int mGoalsAchieved;

    /// <summary>
    /// Score still to be counted. It starts as mTotalPointsEarned and fCountUpPoints draws it down
    /// until it reaches zero.
    /// </summary>
    private int mPointsToAdd;

    private int mTotalPointsEarned;

    /// <summary>
    /// Score shown so far during the count; AddScore raises it and drives the meter.
    /// </summary>
    private int currentScore;

    /// <summary>
    /// playerGems is the level's gem count; currentGems is the value shown while fCountUpGems
    /// counts toward it.
    /// </summary>
    private int playerGems;

    private int currentGems;

    private int mGoalGems;

    private int starsCollected;

    private int zCoinsCollected;

    /// <summary>
    /// Minute and second components of the goal and player times, used for the "mm:ss" labels.
    /// </summary>
    private int goalTimeMinutes;

    private int goalTimeSeconds;

    private int playerTimeMinutes;

    private int playerTimeSeconds;

    /// <summary>
    /// Completion flags, each set by a tally coroutine when it ends. fBeginLevelCompleteTally polls
    /// them every frame before moving on, and Update polls mScoreTallyComplete.
    /// </summary>
    private bool mTimeTallyComplete;

    private bool mGemTallyComplete;

    private bool mStarTallyComplete;

    private bool mScoreTallyComplete;

    /// <summary>
    /// Set while a newly shown medal plays out; fMedalAwardDelay clears it after
    /// mMedalAwardedDelay. While it is set, Update will not start fScoringComplete.
    /// </summary>
    private bool mMedalAwardedPause;

    /// <summary>
    /// True when the coin row applies to this level (see fSetLevelStats); only then are coins shown
    /// and rewarded.
    /// </summary>
    private bool mZCoinCollection;

    private bool mZCoinTallyComplete;

    /// <summary>
    /// Makes fScoringComplete run once, whether reached from Update or from fSkipTally.
    /// </summary>
    private bool mMedalAwarded;

    /// <summary>
    /// Tells TransitionMenuEnabled where to go: leave to the map or restart the scene.
    /// </summary>
    private bool mLeaveLevel;

    private bool mRestartScene;

    /// <summary>
    /// Set at the end of fBeginLevelCompleteTally; while it is set, Update counts the score.
    /// </summary>
    private bool mTallyPoints;

    private bool mChallengeSelectVisible;

    /// <summary>
    /// Set by fSkipTally; stops Update from counting or awarding again.
    /// </summary>
    private bool mSkipToEnd;

    /// <summary>
    /// One flag per bonus, so each award method adds to mGoalsAchieved at most once, even when both
    /// the tally and the skip reach it.
    /// </summary>
    private bool mTimeBonusReceived;

    private bool mGemBonusReceived;

    private bool mStarBonusReceived;

    private bool mZCoinBonusReceived;

    /// <summary>
    /// Player and goal times, compared by fAchievedTime.
    /// </summary>
    private TimeSpan playerCompletionTime;

    private TimeSpan goalCompletionTime;

    private UISlider magicMeter;

    private tLevelStats mCurrLevelInfo;

    /// <summary>
    /// "mm:ss" texts, joined as "player/goal" in playerTimeLabel.
    /// </summary>
    private string mPlayerTimeText = "00:00";

    private string mGoalTimeText = "00:00";
    
    /// <summary>
    /// Loads the given level's stats and fills the header, the gem goal and the time label. Times
    /// arrive in seconds and become TimeSpans. Minutes and Seconds are components, so a 95 s goal
    /// shows as "01:35" and any whole hours are left out of the label.
    /// </summary>
    public void fSetLevelStats(tLevelStats.tActId actId, tLevelStats.tLevelId levelId)
    {
        mCurrLevelInfo = tGame.Instance.LevelTable.fGetLevelStats(actId, levelId);
        levelNameLabel.text = mCurrLevelInfo.fGetLocalizedTitle();
        levelNameLabelDrop.text = mCurrLevelInfo.fGetLocalizedTitle();
        levelNameLabel.font = tGameData.Instance.GetCurrentLanguageFont();
        levelNameLabelDrop.font = tGameData.Instance.GetCurrentLanguageFont();
        playerGems = tGame.Instance.Scene.fGetLevelGemCount();
        mGoalGems = mCurrLevelInfo.GoalGems;
        // Level time in seconds times 1000 gives milliseconds; for example, 83.4 s becomes 1:23.4.
        playerCompletionTime = TimeSpan.FromMilliseconds(tGame.Instance.Scene.fGetLevelTime() * 1000f);
        goalCompletionTime = TimeSpan.FromMilliseconds(Convert.ToInt32(mCurrLevelInfo.GoalTime) * 1000);
        goalTimeMinutes = goalCompletionTime.Minutes;
        goalTimeSeconds = goalCompletionTime.Seconds;
        // The player half starts at 00:00; fCountUpTimePoints or fSkipTally writes the real time
        // later.
        mPlayerTimeText = string.Format("{0:D2}:{1:D2}", 0, 0);
        mGoalTimeText = string.Format("{0:D2}:{1:D2}", goalTimeMinutes, goalTimeSeconds);
        playerTimeLabel.text = mPlayerTimeText + "/" + mGoalTimeText;
        levelCompleteLabel.gameObject.SetActive(true);
        levelCompleteLabelDrop.gameObject.SetActive(true);
        // The whole score is queued for counting; nothing is added until fBeginLevelCompleteTally
        // sets mTallyPoints.
        mTotalPointsEarned = tGame.Instance.Scene.fGetScoreTotal();
        mPointsToAdd = mTotalPointsEarned;
        // The coin row is used only when the scene reports an earlier gold and the player holds
        // any medal on Level_15 of the current act; otherwise coins are neither shown nor counted
        // below.
        tLevelStats.tMedal finalLevelMedal = tGame.Instance.Player.fLevelMedal(tGame.Instance.CurrentSceneStats.ActId, tLevelStats.tLevelId.Level_15);
        if (tGame.Instance.Scene.fGetHasGottenGoldBefore() && finalLevelMedal != tLevelStats.tMedal.cNone)
        {
            mZCoinCollection = true;
            mZCoinContainerObject.SetActive(true);
        }
        else
        {
            mZCoinCollection = false;
            mZCoinContainerObject.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point for the screen. It loads the current scene's stats, locks the buttons until
    /// scoring completes and hides the skip button until the tally coroutine shows it. It then
    /// resets the score and gem labels and starts the staged tally.
    /// </summary>
    public void fStartLevelComplete()
    {
        fSetLevelStats(tGame.Instance.CurrentSceneStats.ActId, tGame.Instance.CurrentSceneStats.LevelId);
        fEnableButton(false);
        mSkipAllButton.gameObject.SetActive(false);
        scoreLabel.text = "0";
        fSetGemCounter();
        StartCoroutine(fBeginLevelCompleteTally());
    }

    /// <summary>
    /// Flags a restart and requests the transition menu; TransitionMenuEnabled then restarts the
    /// scene.
    /// </summary>
    public void fPurchaseLivesComplete()
    {
        mRestartScene = true;
        tGame.Instance.MenuFramework.SendMessage("EnableTransitionMenu", gameObject);
    }

    /// <summary>
    /// Unlocks the buttons again.
    /// </summary>
    public void fZCoinDescriptionClosed()
    {
        fEnableButton(true);
    }

    /// <summary>
    /// Hands the login request to the menu framework.
    /// </summary>
    public void fConnectToFacebook()
    {
        tGame.Instance.MenuFramework.fLoginToFacebook();
    }

    /// <summary>
    /// Leaves the level. With an end-level cutscene, the menu is closed and the cutscene plays.
    /// Otherwise the transition menu is requested, and TransitionMenuEnabled loads the map because
    /// mLeaveLevel is set.
    /// </summary>
    public void fEndLevel()
    {
        mLeaveLevel = true;
        // Interstitial request with the "levelFinish" location, made before either branch.
        tChartboost.fShowInterstitial("levelFinish");
        if (tGame.Instance.Scene.fGetEndLevelCutscene())
        {
            tGame.Instance.MenuFramework.ChangeTo(eMenuID.None);
            tGame.Instance.Scene.fShowCutscene();
        }
        else
        {
            tGame.Instance.MenuFramework.SendMessage("EnableTransitionMenu", gameObject);
        }
    }

    /// <summary>
    /// Flips between challenge select and the stats view, based on mChallengeSelectVisible.
    /// </summary>
    public void fToggleChallengeSelect()
    {
        if (mChallengeSelectVisible)
        {
            fHideChallengeSelect();
        }
        else
        {
            fShowChallengeSelect();
        }
    }

    /// <summary>
    /// The three views are exclusive: each show or hide method sets all three. The exception is
    /// fHideFriendsList, which leaves the challenge panel and the flag as they are.
    /// </summary>
    public void fShowChallengeSelect()
    {
        mChallengeSelectVisible = true;
        mContainerChallengeSelect.SetActive(true);
        mContainerFriendsList.SetActive(false);
        mContainerLevelCompleteStats.SetActive(false);
    }

    public void fHideChallengeSelect()
    {
        mChallengeSelectVisible = false;
        mContainerChallengeSelect.SetActive(false);
        mContainerFriendsList.SetActive(false);
        mContainerLevelCompleteStats.SetActive(true);
    }

    /// <summary>
    /// Also clears mChallengeSelectVisible, so the next toggle opens challenge select.
    /// </summary>
    public void fShowFriendsList()
    {
        mChallengeSelectVisible = false;
        mContainerChallengeSelect.SetActive(false);
        mContainerFriendsList.SetActive(true);
        mContainerLevelCompleteStats.SetActive(false);
    }

    public void fHideFriendsList()
    {
        mContainerFriendsList.SetActive(false);
        mContainerLevelCompleteStats.SetActive(true);
    }

    /// <summary>
    /// Puts the screen in its pre-tally state: bonus panels and meter medals hidden, meter bars
    /// empty, and star and coin slots showing their outlines.
    /// </summary>
    protected void Awake()
    {
        mAudioSource = gameObject.GetComponent(typeof(AudioSource)) as AudioSource;
        bonusGemContainer.SetActive(false);
        bonusStarContainer.SetActive(false);
        bonusTimeContainer.SetActive(false);
        bonusZCoinContainer.SetActive(false);
        medalAwardedContainer.SetActive(false);
        mBronzeMeterMedal.gameObject.SetActive(false);
        mSilverMeterMedal.gameObject.SetActive(false);
        mGoldMeterMedal.gameObject.SetActive(false);
        mPlatinumMeterMedal.gameObject.SetActive(false);
        mBronzeSlider.sliderValue = 0.0f;
        mSilverSlider.sliderValue = 0.0f;
        mGoldSlider.sliderValue = 0.0f;
        mPlatinumSlider.sliderValue = 0.0f;
        starIndicator1.spriteName = "guiStar_outline";
        starIndicator2.spriteName = "guiStar_outline";
        starIndicator3.spriteName = "guiStar_outline";
        zCoinIndicator1.spriteName = "guiZcoinOutline";
        zCoinIndicator2.spriteName = "guiZcoinOutline";
        zCoinIndicator3.spriteName = "guiZcoinOutline";
        zCoinIndicator4.spriteName = "guiZcoinOutline";
        zCoinIndicator5.spriteName = "guiZcoinOutline";
    }

    /// <summary>
    /// Reads the coin count for the coin stage, plays the level-complete clip if both source and
    /// clip are set, and hides the boost-unlocked labels unless this act and level unlock a boost.
    /// </summary>
    protected void Start()
    {
        zCoinsCollected = tGame.Instance.Scene.fGetZCoinCollected();
        if (mLevelCompleteAudioSource && mLevelCompleteAudioClip)
        {
            mLevelCompleteAudioSource.clip = mLevelCompleteAudioClip;
            mLevelCompleteAudioSource.Play();
        }
        if (!tGame.Instance.MiscTable.fAnyBoostUnlocked(tGame.Instance.CurrentSceneStats.ActId, tGame.Instance.CurrentSceneStats.LevelId))
        {
            mBoostUnlockedLabel.gameObject.SetActive(false);
            mBoostUnlockedLabelDrop.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drives the score count once the staged tally ends. While points remain it runs one
    /// fCountUpPoints step per frame, then writes the exact total. On a later frame, with the count
    /// done and no medal pause, it awards the medal once.
    /// </summary>
    protected void Update()
    {
        if (!mSkipToEnd)
        {
            if (mTallyPoints)
            {
                if (mPointsToAdd > 0)
                {
                    fCountUpPoints();
                }
                else
                {
                    // Writes the exact total in case the steps did not sum to it.
                    scoreLabel.text = mTotalPointsEarned.ToString();
                    mScoreTallyComplete = true;
                    mTallyPoints = false;
                }
            }
            else
            {
                if (!mMedalAwardedPause && mScoreTallyComplete && !mMedalAwarded)
                {
                    mMedalAwarded = true;
                    fScoringComplete();
                }
            }
        }
    }


    /// <summary>
    /// Acts on the flag set before "EnableTransitionMenu" was sent. Leaving wins if both flags are
    /// set, and with neither set nothing happens.
    /// </summary>
    protected void TransitionMenuEnabled()
    { 
        if (mLeaveLevel)
        {
            tGame.Instance.fLoadScene("LevelMap");
        }
        else if (mRestartScene)
        {
            tGame.Instance.fRestartScene();
        }
    }
    
    /// <summary>
    /// Fills the four meter bars from currentScore and the medal thresholds: bars below the score's
    /// band are full, its own band gets the fraction, and the medal for the band just passed is
    /// shown. With thresholds 1000, 2000, 3000 and 4000 and a score of 1500, bronze is full, silver
    /// is (1500-1000)/1000 = 0.5 and the bronze icon appears. The divisions are in float, so a zero
    /// gap between thresholds gives infinity or NaN rather than an exception.
    /// </summary>
    private void fSetMeterValue()
    {
        int bronzeThreshold = tGame.Instance.CurrentSceneStats.fGetBronzeThreshold();
        int silverThreshold = tGame.Instance.CurrentSceneStats.fCalculateSilverThreshold();
        int goldThreshold = tGame.Instance.CurrentSceneStats.fCalculateGoldThreshold();
        int platinumThreshold = tGame.Instance.CurrentSceneStats.fCalculatePlatinumThreshold();
        // A score exactly at a threshold stays in the lower band, so that bar shows full without
        // its medal icon yet.
        if (currentScore <= bronzeThreshold)
        {
            mBronzeSlider.sliderValue = currentScore / (float)bronzeThreshold;
        }
        else if (currentScore <= silverThreshold)
        {
            mBronzeMeterMedal.gameObject.SetActive(true);
            mBronzeSlider.sliderValue = 1f;
            mSilverSlider.sliderValue = (currentScore - bronzeThreshold) / (float)(silverThreshold - bronzeThreshold);
        }
        else if (currentScore <= goldThreshold)
        {
            mSilverMeterMedal.gameObject.SetActive(true);
            mBronzeSlider.sliderValue = 1f;
            mSilverSlider.sliderValue = 1f;
            mGoldSlider.sliderValue = (currentScore - silverThreshold) / (float)(goldThreshold - silverThreshold);
        }
        else if (currentScore <= platinumThreshold)
        {
            mGoldMeterMedal.gameObject.SetActive(true);
            mBronzeSlider.sliderValue = 1f;
            mSilverSlider.sliderValue = 1f;
            mGoldSlider.sliderValue = 1f;
            mPlatinumSlider.sliderValue = (currentScore - goldThreshold) / (float)(platinumThreshold - goldThreshold);
        }
        else
        {
            // Above platinum, every bar is full and the platinum icon is switched on.
            mBronzeSlider.sliderValue = 1f;
            mSilverSlider.sliderValue = 1f;
            mGoldSlider.sliderValue = 1f;
            mPlatinumSlider.sliderValue = 1f;
            mPlatinumMeterMedal.gameObject.SetActive(true);
        }
    }
    

    /// <summary>
    /// Maps mGoalsAchieved to the medal sprite: 0 is the outline, 1 to 4 are bronze to platinum,
    /// and values above 4 change nothing. Only a change of tier sets mMedalAwardedPause, starts
    /// fMedalAwardDelay and spawns that tier's effect, so repeat calls at the same tier do nothing.
    /// For example, meeting the time and gem goals gives 2, which is silver.
    /// </summary>
    private void fSetMedalGoal()
    {
        if (mGoalsAchieved == 0)
        {
            medalSprite.spriteName = cNoMedalSprite;
        }
        else if (mGoalsAchieved == 1)
        {
            if (medalSprite.spriteName != cBronzeMedalSprite)
            {
                medalSprite.spriteName = cBronzeMedalSprite;
                mMedalAwardedPause = true;
                StartCoroutine(fMedalAwardDelay());
                if (mBronzeMedalAppearEffect)
                {
                    Instantiate(mBronzeMedalAppearEffect, new Vector3(medalEffectAnchor.transform.position.x, medalEffectAnchor.transform.position.y, medalEffectAnchor.transform.position.z - 1f), Quaternion.identity);
                }
            }
        }
        else if (mGoalsAchieved == 2)
        {
            if (medalSprite.spriteName != cSilverMedalSprite)
            {
                medalSprite.spriteName = cSilverMedalSprite;
                mMedalAwardedPause = true;
                StartCoroutine(fMedalAwardDelay());
                if (mSilverMedalAppearEffect)
                {
                    Instantiate(mSilverMedalAppearEffect, new Vector3(medalEffectAnchor.transform.position.x, medalEffectAnchor.transform.position.y, medalEffectAnchor.transform.position.z - 1f), Quaternion.identity);
                }
            }
        }
        else if (mGoalsAchieved == 3)
        {
            if (medalSprite.spriteName != cGoldMedalSprite)
            {
                medalSprite.spriteName = cGoldMedalSprite;
                mMedalAwardedPause = true;
                StartCoroutine(fMedalAwardDelay());
                if (mGoldMedalAppearEffect)
                {
                    Instantiate(mGoldMedalAppearEffect, new Vector3(medalEffectAnchor.transform.position.x, medalEffectAnchor.transform.position.y, medalEffectAnchor.transform.position.z - 1f), Quaternion.identity);
                }
            }
        }
        else if (mGoalsAchieved == 4)
        {
            if (medalSprite.spriteName != cPlatinumMedalSprite)
            {
                medalSprite.spriteName = cPlatinumMedalSprite;
                mMedalAwardedPause = true;
                StartCoroutine(fMedalAwardDelay());
                if (mPlatinumMedalAppearEffect)
                {
                    Instantiate(mPlatinumMedalAppearEffect, new Vector3(medalEffectAnchor.transform.position.x, medalEffectAnchor.transform.position.y, medalEffectAnchor.transform.position.z - 1f), Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// Moves one step of points from mPointsToAdd to the score, sized by how many remain. From
    /// 1000: the large step gives 897, then 794; 24 at a time then takes it from 794 down to 2;
    /// then 1 at a time to 0.
    /// </summary>
    private void fCountUpPoints()
    {
        if (mPointsToAdd < mSmallPointTallyThreshold)
        {
            mPointsToAdd -= mSmallPointAdd;
            AddScore(mSmallPointAdd);
        }
        else if (mPointsToAdd < mMediumPointTallyThreshold)
        {
            mPointsToAdd -= mMediumPointAdd;
            AddScore(mMediumPointAdd);
        }
        else
        {
            mPointsToAdd -= mLargePointAdd;
            AddScore(mLargePointAdd);
        }
        // Tick sounds start only when their source is idle, so they play back to back instead of
        // restarting every frame.
        if (mAudioSource && mPointAddAudioClip && !mAudioSource.isPlaying)
        {
            mAudioSource.clip = mPointAddAudioClip;
            mAudioSource.Play();
        }
        if (mGemTallyAudioSource && mGemTallyAudioClip && !mGemTallyAudioSource.isPlaying)
        {
            mGemTallyAudioSource.clip = mGemTallyAudioClip;
            mGemTallyAudioSource.Play();
        }
    }

    /// <summary>
    /// Ends scoring: hides the skip button, shows the medal for the goals reached and re-enables
    /// the buttons, which both branches of the check do.
    /// </summary>
    private void fScoringComplete()
    {
        mSkipAllButton.gameObject.SetActive(false);
        fAwardMedal();
        if (!tGame.Instance.Scene.fGetHasGottenGoldBefore() && mGoalsAchieved >= 3)
        {
            fEnableButton(true);
        }
        else
        {
            fEnableButton(true);
        }
    }

    /// <summary>
    /// Celebration helpers: each assigns the clip to its own source and plays it, doing nothing if
    /// either is missing. Assigning a new clip cuts off the one already playing on that source.
    /// </summary>
    private void fPlayAwardCelebrationSFX(AudioClip celebrationAudioClip)
    {
        if (mAwardCelebrationAudioSource && celebrationAudioClip)
        {
            mAwardCelebrationAudioSource.clip = celebrationAudioClip;
            mAwardCelebrationAudioSource.Play();
        }
    }

    private void fPlayStarCelebrationSFX(AudioClip celebrationAudioClip)
    {
        if (mStarCelebrationAudioSource && celebrationAudioClip)
        {
            mStarCelebrationAudioSource.clip = celebrationAudioClip;
            mStarCelebrationAudioSource.Play();
        }
    }

    private void fPlayZCoinCelebrationSFX(AudioClip celebrationAudioClip)
    {
        if (mZCoinCelebrationAudioSource && celebrationAudioClip)
        {
            mZCoinCelebrationAudioSource.clip = celebrationAudioClip;
            mZCoinCelebrationAudioSource.Play();
        }
    }

    /// <summary>
    /// Shows the counted gems against the goal, for example "12/30".
    /// </summary>
    private void fSetGemCounter()
    {
        gemCounter.text = currentGems + "/" + mGoalGems;
    }

    /// <summary>
    /// Replay path. When out of magic, the lives purchase menu opens with this object passed in,
    /// and the restart is left to fPurchaseLivesComplete. Otherwise a restart is flagged and the
    /// transition is requested.
    /// </summary>
    private void fCheckRestartLevel()
    {
        if (tGame.Instance.Player.PlayerState.OutOfMagic)
        {
            tGame.Instance.MenuFramework.fShowMiniLivesPurchaseMenu(gameObject, eMiniLivesMode.Play, true);
        }
        else
        {
            mRestartScene = true;
            tGame.Instance.MenuFramework.SendMessage("EnableTransitionMenu", gameObject);
        }
    }

    /// <summary>
    /// Awards the time bonus when the goal time was met; fAwardTimeBonus's flag limits it to one
    /// award.
    /// </summary>
    private void fCheckPlayerTime()
    {
        if (fAchievedTime())
        {
            fAwardTimeBonus();
        }
    }

    /// <summary>
    /// Adds to the shown score and refreshes the meter; this is the only place currentScore
    /// changes.
    /// </summary>
    private void AddScore(int scoreToAdd)
    {
        currentScore += scoreToAdd;
        scoreLabel.text = currentScore.ToString();
        fSetMeterValue();
    }

    /// <summary>
    /// Settles the medal tier first, then picks the result text and sound by the sprite
    /// fSetMedalGoal left. With no goals met, the no-medal text shows and no celebration sound
    /// plays. The goal effect is spawned in every case if assigned.
    /// </summary>
    private void fAwardMedal()
    {
        fSetMedalGoal();
        medalAwardedContainer.SetActive(true);
        medalAwardedLabel.font = tGameData.Instance.GetCurrentLanguageFont();
        medalAwardedDropLabel.font = tGameData.Instance.GetCurrentLanguageFont();
        if (medalSprite.spriteName == cBronzeMedalSprite)
        {
            medalAwardedLabel.text = Localization.Localize("LevelComplete_BronzeAwarded");
            medalAwardedDropLabel.text = Localization.Localize("LevelComplete_BronzeAwarded");
            fPlayAwardCelebrationSFX(mMedalAwardedAudioClip);
        }
        else if (medalSprite.spriteName == cSilverMedalSprite)
        {
            medalAwardedLabel.text = Localization.Localize("LevelComplete_SilverAwarded");
            medalAwardedDropLabel.text = Localization.Localize("LevelComplete_SilverAwarded");
            fPlayAwardCelebrationSFX(mMedalSilverAwardedAudioClip);
        }
        else if (medalSprite.spriteName == cGoldMedalSprite)
        {
            medalAwardedLabel.text = Localization.Localize("LevelComplete_GoldAwarded");
            medalAwardedDropLabel.text = Localization.Localize("LevelComplete_GoldAwarded");
            fPlayAwardCelebrationSFX(mMedalGoldAwardedAudioClip);
        }
        else if (medalSprite.spriteName == cPlatinumMedalSprite)
        {
            medalAwardedLabel.text = Localization.Localize("LevelComplete_PlatinumAwarded");
            medalAwardedDropLabel.text = Localization.Localize("LevelComplete_PlatinumAwarded");
            fPlayAwardCelebrationSFX(mMedalPlatinumAwardedAudioClip);
        }
        else
        {
            medalAwardedLabel.text = Localization.Localize("LevelComplete_NoMedalAwarded");
            medalAwardedDropLabel.text = Localization.Localize("LevelComplete_NoMedalAwarded");
        }
        if (mMedalGoalEffect)
        {
            Instantiate(mMedalGoalEffect, new Vector3(medalAwardedLabel.transform.position.x, medalAwardedLabel.transform.position.y, medalAwardedLabel.transform.position.z - 1f), Quaternion.identity);
        }
    }

    /// <summary>
    /// mButtonReplay, mButtonNext and mFacebookButton are locked or unlocked together.
    /// </summary>
    private void fEnableButton(bool enable)
    {
        mButtonReplay.isEnabled = enable;
        mButtonNext.isEnabled = enable;
        mFacebookButton.isEnabled = enable;
    }

    /// <summary>
    /// Jumps straight to the end of the tally. It stops every running coroutine, counts the rest of
    /// the score at once and writes the final time, gem, star and coin displays. It grants
    /// whichever bonuses apply, each at most once through its received flag, and ends scoring
    /// directly, since Update does nothing while mSkipToEnd is set.
    /// </summary>
    private void fSkipTally()
    {
        mSkipToEnd = true;
        mSkipAllButton.gameObject.SetActive(false);
        StopAllCoroutines();
        // The rest of the count-up runs at once, so the meter's bars and icons end as the tally's.
        while (mPointsToAdd > 0)
        {
            fCountUpPoints();
        }
        scoreLabel.text = mTotalPointsEarned.ToString();
        // Time is re-read from the scene, because the time coroutine may have been stopped before
        // it computed it.
        playerCompletionTime = TimeSpan.FromMilliseconds(tGame.Instance.Scene.fGetLevelTime() * 1000f);
        playerTimeMinutes = playerCompletionTime.Minutes;
        playerTimeSeconds = playerCompletionTime.Seconds;
        mPlayerTimeText = string.Format("{0:D2}:{1:D2}", playerTimeMinutes, playerTimeSeconds);
        playerTimeLabel.text = mPlayerTimeText + "/" + mGoalTimeText;
        if (fAchievedTime())
        {
            fCheckPlayerTime();
        }
        // Gems jump to their final value; the bonus needs at least mGoalGems.
        gemCounter.text = playerGems + "/" + mGoalGems;
        if (playerGems >= mGoalGems)
        {
            fAwardGemBonus();
        }
        // Each collected star is filled and gets its pickup effect; all three together earn the
        // star bonus.
        if (tGame.Instance.Scene.fGetStar1Collected())
        {
            starsCollected++;
            starIndicator1.spriteName = "guiStar";
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator1.transform.position.x, starIndicator1.transform.position.y, starIndicator1.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (tGame.Instance.Scene.fGetStar2Collected())
        {
            starsCollected++;
            starIndicator2.spriteName = "guiStar";
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator2.transform.position.x, starIndicator2.transform.position.y, starIndicator2.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (tGame.Instance.Scene.fGetStar3Collected())
        {
            starsCollected++;
            starIndicator3.spriteName = "guiStar";
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator3.transform.position.x, starIndicator3.transform.position.y, starIndicator3.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (tGame.Instance.Scene.fGetStar1Collected() && tGame.Instance.Scene.fGetStar2Collected() && tGame.Instance.Scene.fGetStar3Collected())
        {
            fAwardStarBonus();
        }
        // As in the tally, coins count only when the coin row is shown (mZCoinCollection).
        if (mZCoinCollection && zCoinsCollected >= 1)
        {
            zCoinIndicator1.spriteName = "guiZcoin";
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator1.transform.position.x, zCoinIndicator1.transform.position.y, zCoinIndicator1.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (mZCoinCollection && zCoinsCollected >= 2)
        {
            zCoinIndicator2.spriteName = "guiZcoin";
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator2.transform.position.x, zCoinIndicator2.transform.position.y, zCoinIndicator2.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (mZCoinCollection && zCoinsCollected >= 3)
        {
            zCoinIndicator3.spriteName = "guiZcoin";
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator3.transform.position.x, zCoinIndicator3.transform.position.y, zCoinIndicator3.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (mZCoinCollection && zCoinsCollected >= 4)
        {
            zCoinIndicator4.spriteName = "guiZcoin";
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator4.transform.position.x, zCoinIndicator4.transform.position.y, zCoinIndicator4.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (mZCoinCollection && zCoinsCollected == 5)
        {
            zCoinIndicator5.spriteName = "guiZcoin";
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator5.transform.position.x, zCoinIndicator5.transform.position.y, zCoinIndicator5.transform.position.z - 1f), Quaternion.identity);
            }
        }
        if (mZCoinCollection && zCoinsCollected == 5)
        {
            fAwardZCoinBonus();
        }
        // fScoringComplete awards the medal, once, as after the tally.
        mMedalAwarded = true;
        fScoringComplete();
    }

    /// <summary>
    /// The goal is met when it is at least the player's time in whole seconds, with the fraction
    /// dropped: a 90 s goal passes with 90.7 s but not with 91.0 s.
    /// </summary>
    private bool fAchievedTime()
    {
        return goalCompletionTime.TotalSeconds >= Math.Floor(playerCompletionTime.TotalSeconds);
    }

    /// <summary>
    /// Staged reveal. Each stage starts its own coroutine and polls its completion flag every
    /// frame, grants that stage's bonus after its delay if earned, then pauses mDefaultStageDelay.
    /// Gems, stars and coins are skipped entirely when none were collected, and coins also when
    /// mZCoinCollection is false. At the end it sets mTallyPoints so Update begins the score count.
    /// </summary>
    private IEnumerator fBeginLevelCompleteTally()
    {
        // The skip button is offered only while this coroutine runs; fScoringComplete hides it
        // again.
        mSkipAllButton.gameObject.SetActive(true);
        yield return new WaitForSeconds(mDefaultStageDelay);
        StartCoroutine(fCountUpTimePoints());
        while (!mTimeTallyComplete)
        {
            yield return null;
        }
        // The time bonus waits for the count to finish, so it appears after the final time is on
        // screen.
        if (fAchievedTime())
        {
            yield return new WaitForSeconds(mTimeBonusDelay);
            fCheckPlayerTime();
        }
        yield return new WaitForSeconds(mDefaultStageDelay);
        if (playerGems > 0)
        {
            StartCoroutine(fCountUpGems());
            while (!mGemTallyComplete)
            {
                yield return null;
            }
            if (playerGems >= mGoalGems)
            {
                yield return new WaitForSeconds(mGemBonusDelay);
                fAwardGemBonus();
            }
            yield return new WaitForSeconds(mDefaultStageDelay);
        }
        if (tGame.Instance.Scene.fGetStar1Collected() || tGame.Instance.Scene.fGetStar2Collected() || tGame.Instance.Scene.fGetStar3Collected())
        {
            StartCoroutine(fShowStarsCollected());
            while (!mStarTallyComplete)
            {
                yield return null;
            }
            if (tGame.Instance.Scene.fGetStar1Collected() && tGame.Instance.Scene.fGetStar2Collected() && tGame.Instance.Scene.fGetStar3Collected())
            {
                yield return new WaitForSeconds(mStarBonusDelay);
                fAwardStarBonus();
            }
            yield return new WaitForSeconds(mDefaultStageDelay);
        }
        if (mZCoinCollection && zCoinsCollected > 0)
        {
            StartCoroutine(fShowCoinsCollected());
            while (!mZCoinTallyComplete)
            {
                yield return null;
            }
            if (zCoinsCollected == 5)
            {
                yield return new WaitForSeconds(mZCoinBonusDelay);
                fAwardZCoinBonus();
            }
            yield return new WaitForSeconds(mDefaultStageDelay);
        }
        mTallyPoints = true;
    }

    /// <summary>
    /// Holds mMedalAwardedPause for mMedalAwardedDelay seconds after a new tier shows.
    /// </summary>
    private IEnumerator fMedalAwardDelay()
    {
        yield return new WaitForSeconds(mMedalAwardedDelay);
        mMedalAwardedPause = false;
    }

    /// <summary>
    /// Counts the gem label up to playerGems, one step per frame: 23 while more than 100 remain, 13
    /// while more than 24 remain, else 1. For example, 130 gems go 23, 46, then 59, 72, 85, 98, 111
    /// by 13s, then single steps to 130. No step passes the total, since each is smaller than the
    /// remainder that selects it.
    /// </summary>
    private IEnumerator fCountUpGems()
    {
        while (currentGems < playerGems)
        {
            if (mMedalAwardedPause)
            {
                yield return null;
            }
            if (playerGems - currentGems > 100)
            {
                currentGems += 23;
            }
            else if (playerGems - currentGems > 24)
            {
                currentGems += 13;
            }
            else
            {
                currentGems++;
            }
            fSetGemCounter();
            if (mGemTallyAudioSource && mGemTallyAudioClip && !mGemTallyAudioSource.isPlaying)
            {
                mGemTallyAudioSource.clip = mGemTallyAudioClip;
                mGemTallyAudioSource.Play();
            }
            yield return null;
        }
        gemCounter.text = playerGems + "/" + mGoalGems;
        mGemTallyComplete = true;
    }

    /// <summary>
    /// Counts the time label from 00:00 up to the player's time, but only when the goal time was
    /// met; otherwise it jumps straight to the final time. Each full minute runs its seconds by 3 a
    /// frame while more than one minute remains and by 2 in the last whole minute, then leftover
    /// seconds go by 1. For example, 2:15 takes 20 frames for the first minute, 30 for the second
    /// and 15 for the seconds, plus one frame per minute change.
    /// </summary>
    private IEnumerator fCountUpTimePoints()
    {
        playerCompletionTime = TimeSpan.FromMilliseconds(tGame.Instance.Scene.fGetLevelTime() * 1000f);
        playerTimeMinutes = playerCompletionTime.Minutes;
        playerTimeSeconds = playerCompletionTime.Seconds;
        int seconds = 0;
        int minutes = 0;
        if (fAchievedTime())
        {
            while (minutes < playerTimeMinutes)
            {
                while (seconds < 60)
                {
                    int minutesRemaining = playerTimeMinutes - minutes;
                    if (minutesRemaining > 1)
                    {
                        seconds += 3;
                    }
                    else if (minutesRemaining > 0)
                    {
                        seconds += 2;
                    }
                    else
                    {
                        seconds += 1;
                    }
                    mPlayerTimeText = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                    playerTimeLabel.text = mPlayerTimeText + "/" + mGoalTimeText;
                    // The tally sound starts only when idle, so it repeats by replaying rather
                    // than restarting every frame.
                    if (mTimeTallyAudioSource && !mTimeTallyComplete && !mTimeTallyAudioSource.isPlaying)
                    {
                        mTimeTallyAudioSource.clip = mTimeTallyAudioClip;
                        mTimeTallyAudioSource.Play();
                    }
                    yield return null;
                }
                seconds = 0;
                minutes += 1;
                if (mTimeTallyAudioSource && !mTimeTallyComplete && !mTimeTallyAudioSource.isPlaying)
                {
                    mTimeTallyAudioSource.clip = mTimeTallyAudioClip;
                    mTimeTallyAudioSource.Play();
                }
                yield return null;
            }
            // Leftover seconds advance one per frame, whatever pace the minutes used.
            while (seconds < playerTimeSeconds)
            {
                seconds += 1;
                mPlayerTimeText = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                playerTimeLabel.text = mPlayerTimeText + "/" + mGoalTimeText;
                if (mTimeTallyAudioSource && !mTimeTallyComplete && !mTimeTallyAudioSource.isPlaying)
                {
                    mTimeTallyAudioSource.clip = mTimeTallyAudioClip;
                    mTimeTallyAudioSource.Play();
                }
                yield return null;
            }
        }
        // Whatever path ran, the label ends on the exact player time, and the completion flag
        // releases fBeginLevelCompleteTally.
        mPlayerTimeText = string.Format("{0:D2}:{1:D2}", playerTimeMinutes, playerTimeSeconds);
        playerTimeLabel.text = mPlayerTimeText + "/" + mGoalTimeText;
        mTimeTallyComplete = true;
    }

    /// <summary>
    /// Lights the collected stars one at a time, mStarAwardedDelay apart, and the third uses the
    /// final-star clip. Slots for uncollected stars keep their outlines, but the delays still run.
    /// </summary>
    private IEnumerator fShowStarsCollected()
    {
        starsCollected = 0;
        if (tGame.Instance.Scene.fGetStar1Collected())
        {
            starsCollected++;
            starIndicator1.spriteName = "guiStar";
            fPlayStarCelebrationSFX(mStarTallyAudioClip);
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator1.transform.position.x, starIndicator1.transform.position.y, starIndicator1.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mStarAwardedDelay);

        // Waits out any medal pause before the next star.
        while (mMedalAwardedPause)
        {
            yield return null;
        }
        if (tGame.Instance.Scene.fGetStar2Collected())
        {
            starsCollected++;
            starIndicator2.spriteName = "guiStar";
            fPlayStarCelebrationSFX(mStarTallyAudioClip);
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator2.transform.position.x, starIndicator2.transform.position.y, starIndicator2.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mStarAwardedDelay);
        while (mMedalAwardedPause)
        {
            yield return null;
        }
        if (tGame.Instance.Scene.fGetStar3Collected())
        {
            starsCollected++;
            starIndicator3.spriteName = "guiStar";
            fPlayStarCelebrationSFX(mFinalStarTallyAudioClip);
            if (starPickupEffect)
            {
                Instantiate(starPickupEffect, new Vector3(starIndicator3.transform.position.x, starIndicator3.transform.position.y, starIndicator3.transform.position.z - 1f), Quaternion.identity);
            }
        }
        mStarTallyComplete = true;
    }

    /// <summary>
    /// Lights coin slots for as many coins as zCoinsCollected, mZCoinAwardedDelay apart, with the
    /// fifth using the final-coin clip. The delays run even past the last collected coin. A count
    /// above 5 lights only four slots, since the fifth checks for exactly 5.
    /// </summary>
    private IEnumerator fShowCoinsCollected()
    {
        if (zCoinsCollected >= 1)
        {
            zCoinIndicator1.spriteName = "guiZcoin";
            fPlayZCoinCelebrationSFX(mZCoinTallyAudioClip);
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator1.transform.position.x, zCoinIndicator1.transform.position.y, zCoinIndicator1.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mZCoinAwardedDelay);
        if (zCoinsCollected >= 2)
        {
            zCoinIndicator2.spriteName = "guiZcoin";
            fPlayZCoinCelebrationSFX(mZCoinTallyAudioClip);
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator2.transform.position.x, zCoinIndicator2.transform.position.y, zCoinIndicator2.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mZCoinAwardedDelay);
        if (zCoinsCollected >= 3)
        {
            zCoinIndicator3.spriteName = "guiZcoin";
            fPlayZCoinCelebrationSFX(mZCoinTallyAudioClip);
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator3.transform.position.x, zCoinIndicator3.transform.position.y, zCoinIndicator3.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mZCoinAwardedDelay);
        if (zCoinsCollected >= 4)
        {
            zCoinIndicator4.spriteName = "guiZcoin";
            fPlayZCoinCelebrationSFX(mZCoinTallyAudioClip);
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator4.transform.position.x, zCoinIndicator4.transform.position.y, zCoinIndicator4.transform.position.z - 1f), Quaternion.identity);
            }
        }
        yield return new WaitForSeconds(mZCoinAwardedDelay);
        if (zCoinsCollected == 5)
        {
            zCoinIndicator5.spriteName = "guiZcoin";
            fPlayZCoinCelebrationSFX(mFinalZCoinTallyAudioClip);
            if (mzCoinPickupEffect)
            {
                Instantiate(mzCoinPickupEffect, new Vector3(zCoinIndicator5.transform.position.x, zCoinIndicator5.transform.position.y, zCoinIndicator5.transform.position.z - 1f), Quaternion.identity);
            }
        }
        mZCoinTallyComplete = true;
    }

    /// <summary>
    /// Shows the coin description panel after mZCoinDescriptionDelay.
    /// </summary>
    private IEnumerator fShowZCoinDescription()
    {
        yield return new WaitForSeconds(mZCoinDescriptionDelay);
        mZCoinDescriptionMenu.SetActive(true);
    }

    /// <summary>
    /// The award methods share one pattern. The received flag turns repeat calls into no-ops; the
    /// first call raises mGoalsAchieved by one, shows the bonus panel, spawns its effect and plays
    /// its sound.
    /// </summary>
    private void fAwardTimeBonus()
    {
        if (!mTimeBonusReceived)
        {
            mTimeBonusReceived = true;
            mGoalsAchieved++;
            bonusTimeContainer.SetActive(true);
            if (timeBonusEffect)
            {
                Instantiate(timeBonusEffect, new Vector3(bonusTimeContainer.transform.position.x, bonusTimeContainer.transform.position.y, bonusTimeContainer.transform.position.z - 1f), Quaternion.identity);
            }
            fPlayAwardCelebrationSFX(mTimeBonusCelebrationAudioClip);
        }
    }

    private void fAwardGemBonus()
    {
        if (!mGemBonusReceived)
        {
            mGemBonusReceived = true;
            mGoalsAchieved++;
            bonusGemContainer.SetActive(true);
            if (gemBonusEffect)
            {
                Instantiate(gemBonusEffect, new Vector3(bonusGemContainer.transform.position.x, bonusGemContainer.transform.position.y, bonusGemContainer.transform.position.z - 1f), Quaternion.identity);
            }
            // The gem bonus sound uses the component's own source rather than the celebration
            // source, so it does not cut off another celebration.
            if (mAudioSource && mGemBonusCelebrationAudioClip)
            {
                mAudioSource.clip = mGemBonusCelebrationAudioClip;
                mAudioSource.Play();
            }
        }
    }

    private void fAwardStarBonus()
    {
        if (!mStarBonusReceived)
        {
            mStarBonusReceived = true;
            mGoalsAchieved++;
            bonusStarContainer.SetActive(true);
            if (starBonusEffect)
            {
                Instantiate(starBonusEffect, new Vector3(bonusStarContainer.transform.position.x, bonusStarContainer.transform.position.y, bonusStarContainer.transform.position.z - 1f), Quaternion.identity);
            }
            fPlayAwardCelebrationSFX(mStarBonusCelebrationAudioClip);
        }
    }

    private void fAwardZCoinBonus()
    {
        if (!mZCoinBonusReceived)
        {
            mZCoinBonusReceived = true;
            mGoalsAchieved++;
            bonusZCoinContainer.SetActive(true);
            if (zCoinBonusEffect)
            {
                Instantiate(zCoinBonusEffect, new Vector3(bonusZCoinContainer.transform.position.x, bonusZCoinContainer.transform.position.y, bonusZCoinContainer.transform.position.z - 1f), Quaternion.identity);
            }
            fPlayAwardCelebrationSFX(mZCoinBonusCelebrationAudioClip);
        }
    }
}
