/*
 * Runs one level. Awake chooses the level data: the record with the player's level index, a level
 * mapped to it by a CSV of reuse rules, or five segments drawn at random from reusable levels. It
 * then plays a deep copy of that data segment by segment. ApplySegment shrinks the board, scales
 * and starts the rotators and hands over to LoadSegment, which builds panels and goals and grows
 * the board back, turning physics and input on again. Update launches a ball on a tap, Hit
 * receives each struck goal and Miss each ball leaving the trigger; an empty goal list advances
 * the segment and running out of balls retries or ends the level. The static isReady flag gates
 * launching and is cleared while the board is rebuilt or a result is shown, and finished and
 * rewardedVideoIsReady tie miss counting, the one-time revive offer and the extra-ball button
 * together.
 */
using Common.Achievements;
using Common.Effects;
using Common.Extensions;
using Common.GUI;
using DG.Tweening;
using UniRx;
using SpilGames.Unity.Base.Implementations.Tracking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Analytic;
using ColorSpin.Advertisement;
using ColorSpin.Application;
using Data.Records;
using UnityDatabase = ValviLix.UnityDatabase.Database;
using Container;
using Level;
using static ColorSpin.UI.LevelCompleteView;
using ColorSpin.UI;
using Common.Serialization;
using static ColorSpin.UI.LevelProgressView;

public class Gameplay : MonoBehaviour
{
    /// <summary>
    /// Both constants are read only by the delayed QuickGun check that Hit schedules after each
    /// hit.
    /// </summary>
    protected const int FAST_COMPLETE_SECONDS = 5;
    protected const int FAST_COMPLETE_GOALS_COUNT = 5;
    [SerializeField]
    protected int ballMaxCount = 20;          // how many balls player has
    /// <summary>
    /// The ball waiting on the pointer; Launch releases it and replaces this reference with a fresh
    /// instance of ballPrefab.
    /// </summary>
    [SerializeField]
    protected Transform ball = null;                // ball object and animator       
    [SerializeField]
    protected GameObject ballPrefab = null;         // ball object and animator
    /// <summary>
    /// Multiplied by pointer.up, a unit vector, so this is the launch speed in world units per
    /// second.
    /// </summary>
    [SerializeField]
    protected float ballSpeed = 15f;                // how fast ball lohges on start
    [SerializeField]
    protected Transform pointer = null;             // pointer to check rotation
    [SerializeField]
    protected Painting painter = null;              // painter to check rotation 
    /// <summary>
    /// The inspector value is used only when no ApplicationManager is registered; otherwise Awake
    /// overwrites it from the player account.
    /// </summary>
    [SerializeField]
    protected uint currentLevel = 1;
    /// <summary>
    /// ApplySegment starts its shrink at once when the board's z equals this value, and after a
    /// one-second delay otherwise.
    /// </summary>
    [SerializeField]
    protected float hidePositionZ = 90;       // z coordinate when hidden
    [SerializeField]
    protected float targetPositionY = 0.7f;   // proper y coordinates in level
    [SerializeField]
    protected float animationDuration = 1.25f;
    /// <summary>
    /// Used both as the wait before the result is handled and as the duration of the music fade-out
    /// in ShowFinishScreen.
    /// </summary>
    [SerializeField]
    protected float finishScreenDelay = 1.5f;
    /// <summary>
    /// Indexed in step with stencilMasks by panel number in LoadSegment, so both arrays need at
    /// least as many entries as a segment has panels; the parent of the first panel is the rotation
    /// root for the goals.
    /// </summary>
    [SerializeField]
    protected PanelDrawer[] panels = null;
    [SerializeField]
    protected CircleDrawer[] stencilMasks = null;
    /// <summary>
    /// The first ballCount entries are shown when a segment is applied and the rest are hidden.
    /// </summary>
    [SerializeField]
    protected GameObject[] segmentBalls = null;
    [SerializeField]
    protected Rotate pointerRotation = null;
    [SerializeField]
    protected Rotate painterRotation = null;
    [SerializeField]
    protected Rotate panelsRotation = null;
    [SerializeField]
    protected GameObject panelGoalPrefab = null;
    /// <summary>
    /// Played at the start of a boss segment; its completion listener turns input back on.
    /// </summary>
    [SerializeField]
    protected DOTweenAnimation bossModeAnimation = null;
    [SerializeField]
    protected GameObject extraBallButton = null;
    [SerializeField]
    protected CanvasGroup tryAgainView = null;
    [SerializeField]
    protected ColorSpin.UI.BackgroundView backgroundView = null;
    [SerializeField]
    protected GameObject tapLabel = null;
    [SerializeField]
    protected CheerfulWords cheerfulWords = null;
    [SerializeField]
    protected GameObject[] levelParticles = null;
    /// <summary>
    /// CSV read in Awake when the player's level has no record of its own. Row 0 holds level
    /// numbers and row 1 the index of the level to play for each. The entry of row 0 in the
    /// second-to-last column is the threshold above which random levels are built instead.
    /// </summary>
    [SerializeField]
    protected TextAsset reusableLevelsRules = null;
    [SerializeField]
    protected AudioSource backgroundMusic = null;
    [SerializeField]
    protected ColorSpin.UI.PauseView pauseView = null;
    [SerializeField]
    protected ColorSpin.UI.ReviveView reviveView = null;
    /// <summary>
    /// Limits the revive offer to one per loaded scene.
    /// </summary>
    protected bool reviveUsed = false;

    /// <summary>
    /// Filled in Awake with the AudioSource's designed volume; every later fade targets a fraction
    /// of it.
    /// </summary>
    protected float backgroundMusicVolume = 0.2f;

    protected Rigidbody2D ballBody;                 // ball body 
    /// <summary>
    /// Reset to GlobalSettings.BallsCount when a segment loads and on revive or try-again. Only
    /// Miss lowers it, so launching costs nothing and only lost balls count.
    /// </summary>
    protected int ballCount;                        // how many balls player has
    /// <summary>
    /// Counts misses over the whole level, across segments; zero at the finish grants Canny.
    /// </summary>
    protected int missesCount;
    /// <summary>
    /// Never reset within the level, so the QuickGun check can compare a snapshot with its later
    /// value.
    /// </summary>
    protected int destroyedGoalsCount;  // how many goals has been destroyed
    protected LevelSegment currentSegment;          // current segment data
    /// <summary>
    /// Goals still alive in the current segment; Hit removes them, and an empty list completes the
    /// segment.
    /// </summary>
    protected List<Goal> segmentGoals;              // goals in current segment
    protected LevelParameters levelParameters;      // level parameters
    protected LevelProgressViewData levelProgressViewData;
    /// <summary>
    /// Set by the callback passed to RequestReward and cleared whenever the ad fails, is shown,
    /// closes or pays out. It gates both the extra-ball button and the revive offer.
    /// </summary>
    protected bool rewardedVideoIsReady = false;
    protected AdvertisementBase rewardedAds = null;
    protected AdvertisementBase bottomBanner = null;
    protected IEnumerable<GoalRecord> goalsRecords = null;
    /// <summary>
    /// Returned by backgroundView.ShowLevel and combined with the segment index to pick a colour
    /// scheme in LoadSegment.
    /// </summary>
    protected int backgroundIndex = 0;
    /// <summary>
    /// Defaults used when no ApplicationManager is registered; Awake replaces both with the
    /// manager's instances otherwise.
    /// </summary>
    protected GlobalSettings globalSettings = new GlobalSettings();
    protected ApplicationSettings applicationSettings = new ApplicationSettings();
    /// <summary>
    /// Static, so it is shared by every instance and outlives a scene; Update launches only while
    /// it is true.
    /// </summary>
    public static bool isReady = false;
    protected bool devMode = false;
    /// <summary>
    /// While true, Miss returns at once, so balls still flying after a result do not count.
    /// </summary>
    protected bool finished = false;
    /// <summary>
    /// Holds only the most recent volume tween, which is the one OnDestroy kills.
    /// </summary>
    protected Tweener musicTweener = null;
    protected IDisposable musicVolumeDisposabe = null;
    protected virtual void Awake()
    {
        // timeScale is global and persists across scenes, and Update refuses taps while it is 0,
        // so a level always starts unpaused.
        Time.timeScale = 1;
        pauseView.PauseStateChanged += OnPauseValueChanged;
        backgroundMusicVolume = backgroundMusic.volume;
        // The level starts silent; the fade set up below raises the volume to the stored value.
        backgroundMusic.volume = 0f;

        IEnumerable<LevelRecord> levels = UnityDatabase.RuntimeInstance.GetTable<LevelRecord>().Records;
        // Default choice by the inspector level, kept when no ApplicationManager is registered.
        LevelRecord level = levels.FirstOrDefault(l => l.LevelIndex == currentLevel);
        goalsRecords = UnityDatabase.RuntimeInstance.GetTable<GoalRecord>().Records;
        if (ContainerManager.Contains<ApplicationManager>())
        {
            applicationSettings = ContainerManager.Get<ApplicationManager>().ApplicationSettings;
            globalSettings = ContainerManager.Get<ApplicationManager>().GlobalSettings;
            currentLevel = ContainerManager.Get<ApplicationManager>().PlayerAccount.CurrentLevel;
            // The tap hint is shown only on level 1, or level 0; Update hides it on the first tap.
            tapLabel.SetActive(currentLevel <= 1);
            level = levels.FirstOrDefault(l => l.LevelIndex == currentLevel);
            // The player's level has no record of its own, so one is derived from the reuse rules.
            if (level == null)
            {
                // Random segments come from levels flagged reusable, or from every level if none
                // is flagged.
                var candidateLevels = levels.Where(r => r.LevelParameters.Reusable);
                if (!candidateLevels.Any())
                {
                    candidateLevels = levels;
                }
                var rules = CsvReader.SplitCsvGrid(reusableLevelsRules.text);
                int reusableIndex = int.Parse(rules[0, rules.GetUpperBound(1) - 1]);
                // Above the CSV threshold a new level is assembled. Segment i is taken from a
                // random candidate with at least five segments, so the five segments can come from
                // five different levels.
                if (reusableIndex < currentLevel)
                {
                    var segments = new LevelSegment[5];
                    for(int i = 0; i < segments.Length; i++)
                    {
                        segments[i] = candidateLevels.Where(l => l.LevelParameters.LevelSegments.Count() >= segments.Length).Select(l => l.LevelParameters.LevelSegments[i]).Random();
                    }
                    levelParameters = new LevelParameters();
                    levelParameters.LevelSegments = segments;
                    level = new LevelRecord((int)currentLevel, levelParameters);
                }
                else
                {
                    int ruleIndex = -1;
                    int ruleLevel;
                    // Looks for the column whose row-0 value equals the current level. Cells that
                    // fail to parse are skipped, and the last column is not searched.
                    for(int i = 0; i <rules.GetUpperBound(1); i++)
                    {
                        if(int.TryParse(rules[0,i], out ruleLevel) && ruleLevel == currentLevel)
                        {
                            ruleIndex = i;
                            break;
                        }
                    }
                    if(ruleIndex >=0 )
                    {
                        int levelIndex = int.Parse(rules[1, ruleIndex]);
                        level = (levels.FirstOrDefault(l => l.LevelIndex == levelIndex));
                    }

                    // A level listed nowhere keeps no record here and falls back to the first below.
                    for (int i = 0; level != null && i < level.LevelParameters.LevelSegments.Length; i++)
                    {
                        var segment = level.LevelParameters.LevelSegments[i];
                        for (int j = 0; j < segment.Panels.Length; j++)
                        {
                            var panel = segment.Panels[j];
                            // Reset for every panel, while it accumulates across the targets
                            // within a panel. These writes go to the table's record itself, before
                            // the copy below is made.
                            int startingPoint = (int)(currentLevel % goalsRecords.Count());
                            for (int c = 0; c < panel.TargetTypes.Length; c++)
                            {
                                startingPoint += int.Parse(panel.TargetTypes[c].ColorId);
                                if (startingPoint > goalsRecords.Count())
                                {
                                    startingPoint = Mathf.Clamp(startingPoint, 0, goalsRecords.Count());
                                }
                                panel.TargetTypes[c].FormType = startingPoint;
                            }

                        }
                    }
                }
            }
        }
        // Calls OnMusicVolumeChanged when IsMusicOn changes; the value is checked once per Update
        // frame. OnDestroy disposes the subscription.
        musicVolumeDisposabe = applicationSettings.ObserveEveryValueChanged(
                s => s.IsMusicOn,
                UniRx.FrameCountType.Update,
                false)
                .Subscribe(_ => OnMusicVolumeChanged());
        // Fades over 0.5 s to the stored volume, or to 0 when music is off.
        musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);

        if (level == null)
            level = levels.FirstOrDefault();
            
        // The rotations are scaled in place below, so a copy is played and the shared record is
        // not scaled again when the level is played again.
        levelParameters = JsonSerializer.Deserialize<LevelParameters>(JsonSerializer.Serialize(level.LevelParameters));
        // ApplySegment and LoadSegment both read currentSegment, so it has to be set before
        // ApplySegment is called.
        currentSegment = levelParameters.LevelSegments.FirstOrDefault();
        ballBody = ball.GetComponent<Rigidbody2D>();
        // Kept for the whole level; this class writes its CurrentProgress, HitGoals and BallsLeft
        // as play goes on.
        levelProgressViewData = new LevelProgressViewData(currentLevel, levelParameters.LevelSegments.Count());
        ContainerManager.Get<IDisplayer>().Display(levelProgressViewData);
        ContainerManager.Get<IDisplayer>().Display(cheerfulWords);

        // Returns at once; the segment is built only after the board's shrink tween completes.
        ApplySegment();

        ballCount = globalSettings.BallsCount;
        levelProgressViewData.BallsLeft = ballCount;

        if (ContainerManager.Contains<AdvertisementManager>())
        {
            // The same wiring is repeated each time a new rewarded ad is requested, in
            // OnVideoRewardGot and OnVideoClosed.
            rewardedAds = reviveView.RequestReward(() => {
                rewardedVideoIsReady = true; 
            });
            if (rewardedAds != null)
            {
                rewardedAds.OnAdRewarded = () => { OnVideoRewardGot(); };
                rewardedAds.OnAdClosed = () => { OnVideoClosed(); };
                rewardedAds.OnAdFailedToLoad = () => 
                { 
                    rewardedVideoIsReady = false; 
                    extraBallButton.gameObject.SetActive(rewardedVideoIsReady); 
                };
            }

            if (ContainerManager.Get<AdvertisementManager>().IsAvailable)
            {
                bottomBanner = ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.DefaultBanner);
                if (bottomBanner != null)
                {
                    bottomBanner.RequestAd();
                    // The banner shows itself once its ad has loaded.
                    bottomBanner.OnAdLoaded = bottomBanner.Show;
                }
                
            }
        }
        // Called with the zero-based level number.
        backgroundIndex = backgroundView.ShowLevel(currentLevel-1);
        SpilTracking.LevelStart(currentLevel.ToString()).Track();
        if (ContainerManager.Contains<ColorSpin.UI.SceneLoadingView>())
        {
            ContainerManager.Get<ColorSpin.UI.SceneLoadingView>().Hide();
        }
        // Exactly one of the particle objects, picked at random, is enabled.
        levelParticles.Random().SetActive(true);
    }

    protected virtual void OnDestroy()
    {
        // Pause events come from a view that can outlive this object, so the handler is removed
        // here.
        pauseView.PauseStateChanged -= OnPauseValueChanged;
        if (musicTweener != null)
            musicTweener.Kill(false);
        if(musicVolumeDisposabe!=null)
            musicVolumeDisposabe.Dispose();
    }

    /// <summary>
    /// The reward arrives later through OnVideoRewardGot. Whether or not an ad is shown, the flag
    /// is cleared and the button hidden, so a second click does nothing until a new ad is ready.
    /// </summary>
    public void OnExtraBallButtonClicked()
    {
        if (rewardedAds != null && rewardedVideoIsReady)
        {
            rewardedAds.OnAdRewarded = () => { OnVideoRewardGot(); };
            rewardedAds.OnAdClosed = () => { OnVideoClosed(); };
            rewardedAds.Show();
        }
        rewardedVideoIsReady = false;
        extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
    }

    public void Update()
    {
        // Only a fresh press of the primary button or a tap counts, and only while isReady is set
        // and the game is not paused.
        if (Input.GetMouseButtonDown(0) && isReady && Time.timeScale>0f)
        {
            // Taps in the top 30% of the window are ignored. For example, at a height of 1920 any
            // tap with y above 1344 does not launch.
            if (Input.mousePosition.y > Screen.height - Screen.height * 0.3f)
                return;
            // The first tap on the tutorial level hides the hint and logs its completion once.
            if (tapLabel.activeSelf)
            {
                tapLabel.SetActive(false);
                AnalyticsSender.LogEvent(AnalyticsEvents.TutorialLevelComplete, AnalyticsParameters.LevelNumber, (int)currentLevel);
            }
            Launch();
        }
    }

    protected void Launch()
    {
        // Saved so the replacement ball sits on the pointer at the same local orientation.
        var rotation = ball.transform.localRotation;
        ball.SetParent(transform);
        // SignedAngle gives degrees from ball.up to pointer.up. For example, with ball.up (0,1)
        // and pointer.up (1,0) it is -90, so the ball turns -90 degrees about z to face its flight
        // direction.
        ball.Rotate(Vector3.forward * Vector2.SignedAngle(ball.up, pointer.up));
        ballBody.velocity = ballSpeed * pointer.up;
        ball.GetComponentInChildren<TrailRenderer>().enabled = true;
        if (ContainerManager.Contains<EffectsSystem>())
        {
            ContainerManager.Get<EffectsSystem>().Play("Shoot");
        }
        if (ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Private, 1);
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Lieutenant, 1);
        }
        
        // The pointer gets a new ball from the prefab at its origin, ready for the next tap.
        ball = Instantiate(ballPrefab).transform;
        ball.SetParent(pointer.transform);
        ball.transform.localRotation = rotation;
        ball.transform.localPosition = Vector3.zero;
        ballBody = ball.GetComponent<Rigidbody2D>();
    }

    protected void ApplySegment()
    {
        // Input stays off from here until LoadSegment's grow tween, or the boss intro, completes.
        isReady = false;
        // The index of the segment, starting at 0 for the first.
        levelProgressViewData.CurrentProgress = levelParameters.LevelSegments.IndexOf(currentSegment);
        // Physics stops here so that no ball moves or collides while the segment is swapped;
        // LoadSegment turns it back on.
        Physics2D.autoSimulation = false;
        transform.DOScale(Vector3.zero, animationDuration).OnComplete(() =>
        {
            ballCount = globalSettings.BallsCount;
            for (int i = 0; i < segmentBalls.Length; ++i)
            {
                // For example, with BallsCount 3 and five ball icons, the first three are shown.
                segmentBalls[i].SetActive(i < ballCount);
            }

            // Rotation limits are multiplied in place on the played copy of the segment data by the
            // global difficulty factors before the rotators are initialised.
            currentSegment.PointerRotation.MinimalAngularVelocity *= globalSettings.PointerRotation;
            currentSegment.PointerRotation.MaximalAngularVelocity *= globalSettings.PointerRotation;
            currentSegment.PainterRotation.MinimalAngularVelocity *= globalSettings.PainterRotation;
            currentSegment.PainterRotation.MaximalAngularVelocity *= globalSettings.PainterRotation;
            currentSegment.PanelsRotation.MinimalAngularVelocity *= globalSettings.PanelRotation;
            currentSegment.PanelsRotation.MaximalAngularVelocity *= globalSettings.PanelRotation;

            pointerRotation.Init(currentSegment.PointerRotation);
            painterRotation.Init(currentSegment.PainterRotation);
            // Initialised after the scaling above, so the rotators get the scaled limits.
            panelsRotation.Init(currentSegment.PanelsRotation);

            segmentGoals = new List<Goal>();
            for (int i = 0; i < panels.Length; i++)
            {
                // All panels are hidden; LoadSegment reactivates only those the segment uses.
                panels[i].gameObject.SetActive(false);
            }
            LoadSegment();
            if (ContainerManager.Contains<EffectsSystem>())
            {
                ContainerManager.Get<EffectsSystem>().Play("PanelCreate");
            }
            backgroundView.ShowSegment(levelParameters.LevelSegments.IndexOf(currentSegment));

        }).SetDelay(gameObject.transform.position.z != hidePositionZ ? 1f : 0f);
    }
    /// <summary>
    /// Any exception is logged by message only. The steps after the throw do not run, including the
    /// grow tween that turns input and physics back on.
    /// </summary>
    protected virtual void LoadSegment()
    {
        try
        {
            var schemes = UnityDatabase.RuntimeInstance.GetTable<SchemeRecord>().Records;
            // Scheme index is backgroundIndex * 5 + segment index: background 2, segment 3 gives
            // 13. Without a match the first scheme is used.
            var scheme = schemes.FirstOrDefault(s => s.SchemeIndex == backgroundIndex*5 + levelParameters.LevelSegments.IndexOf(currentSegment)) ?? schemes.FirstOrDefault();
            // Rotations are zeroed so that the panel and goal angles below are measured from zero.
            pointer.transform.rotation = Quaternion.Euler(Vector3.zero);
            painter.transform.rotation = Quaternion.Euler(Vector3.zero);

            panels.FirstOrDefault().transform.parent.rotation = Quaternion.Euler(Vector3.zero);
            for (int i = 0; i < currentSegment.Panels.Length; i++)
            {
                var panelData = currentSegment.Panels[i];
                var panel = panels[i];
                var mask = stencilMasks[i];
                panel.gameObject.SetActive(true);
                panel.Init(panelData.StartingAngle, panelData.EndingAngle);
                mask.Init(panelData.StartingAngle, panelData.EndingAngle);

                // Each goal gets an equal slot. A panel from 0 to 180 with counts 2 and 4 has six
                // 30-degree slots, and goals sit at 15, 45 and so on up to 165. A full 360-degree
                // panel has no half-slot offset, so six goals sit at 0, 60 and onward.
                var panelAngle = panelData.EndingAngle - panelData.StartingAngle;
                var angle = panelAngle / panelData.TargetTypes.Sum(t => t.Count);
                var start = panelAngle < 360f ? angle / 2 : 0f;
                // In a boss segment the panel is replaced by one panel goal that needs as many
                // hits as the first target's Count. Its progress view is placed at the panel's
                // mid-angle, for example at 180 for a panel from 90 to 270.
                if (currentSegment.BossMode)
                {
                    panel.gameObject.SetActive(false);
                    var goalObject = CreateGoal("0", panel.transform.parent);
                    var count = panelData.TargetTypes.FirstOrDefault().Count;
                    var colorData = scheme.Colors.FirstOrDefault(c => c.ColorId == panelData.TargetTypes.FirstOrDefault().ColorId) ?? scheme.Colors.FirstOrDefault();
                    goalObject.transform.localPosition = Vector3.zero;
                    goalObject.GetComponentInChildren<PanelDrawer>().Init(panelData.StartingAngle, panelData.EndingAngle);
                    var goal = goalObject.GetComponentInChildren<Goal>();
                    var goalProgressViewData = new ColorSpin.UI.GoalProgressView.GoalProgressViewData(panelData.StartingAngle + panelAngle / 2, count, colorData.Color);
                    goal.Init(colorData, goalProgressViewData.IncreaseHits, count);
                    goalObject.GetComponentInChildren<ColorSpin.UI.GoalProgressView>().Show(goalProgressViewData);
                    segmentGoals.Add(goal);
                }
                else
                {
                    for (int j = 0; j < panelData.TargetTypes.Length; j++)
                    {
                        var target = panelData.TargetTypes[j];
                        // One goal object is built per unit of Count, with FormType as the goal
                        // id. A FormType of 0 therefore yields the panel goal prefab.
                        for (int k = 0; k < target.Count; k++)
                        {
                            GameObject goalObject = CreateGoal(target.FormType.ToString(), panel.transform.parent);
                            goalObject.transform.localPosition = Vector3.zero;
                            var goal = goalObject.GetComponentInChildren<Goal>();
                            goalObject.transform.rotation = Quaternion.Euler(0, 0, panelData.StartingAngle + start);

                            // The slot advances even when the object has no Goal; such an object
                            // is placed but is not tracked in segmentGoals.
                            start += angle;
                            if (goal != null)
                            {
                                // Colour is matched by ColorId, with the scheme's first colour as
                                // fallback; each normal goal needs one hit.
                                goal.Init(scheme.Colors.FirstOrDefault(c => c.ColorId == target.ColorId) ?? scheme.Colors.FirstOrDefault(), null, 1);
                                segmentGoals.Add(goal);
                            }
                        }
                    }
                }
            }
            // The painter gets only the scheme colours used by this segment's targets, each once.
            var goalColors = currentSegment.Panels.SelectMany(p => p.TargetTypes.Select(t => t.ColorId));
            painter.Init(scheme.Colors.Where(c =>
             goalColors.Contains(c.ColorId)
           ).Distinct());

            if (currentSegment.BossMode)
            {
                // In a boss segment input stays off until the intro animation's completion
                // listener sets it, with the music at half volume and ads hidden meanwhile.
                isReady = false;
                musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * 0.5f * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);
                HideAds();
                bossModeAnimation.gameObject.SetActive(true);
                if (ContainerManager.Contains<EffectsSystem>())
                {
                    ContainerManager.Get<EffectsSystem>().Play("BossLevelStart");
                }
                bossModeAnimation.onComplete.AddListener(() => {
                    ShowAds();
                    bossModeAnimation.gameObject.SetActive(false);
                    musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);
                    isReady = true; 
                });
                bossModeAnimation.DORestart(false);
                // Per-segment start events are sent only for the first five levels.
                if (currentLevel <= 5)
                {
                    AnalyticsSender.LogEvent(string.Format("Boss_Level_{0}_{1}_start", currentLevel, levelParameters.LevelSegments.IndexOf(currentSegment)), AnalyticsParameters.LevelNumber.ToString(), (int)currentLevel);
                }
            }
            else
            {
                if (currentLevel <= 5)
                {
                    AnalyticsSender.LogEvent(string.Format("Level_{0}_{1}_start", currentLevel, levelParameters.LevelSegments.IndexOf(currentSegment)), AnalyticsParameters.LevelNumber.ToString(), (int)currentLevel);
                }
            }

            gameObject.transform.DOScale(Vector3.one, animationDuration).OnComplete(() =>
            {
                // Normal segments become playable when the board is fully grown; boss segments
                // wait for the intro instead.
                if (!currentSegment.BossMode)
                {
                    isReady = true;
                }
                ballCount = globalSettings.BallsCount;
                levelProgressViewData.BallsLeft = ballCount;
                Physics2D.autoSimulation = true;
            });
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// The id "0" selects the panel goal used by boss segments. Any other unknown id falls back to
    /// the first goal record.
    /// </summary>
    protected GameObject CreateGoal(string goalId, Transform parent)
    {
        if (goalId == "0")
        {
            return Instantiate(panelGoalPrefab, Vector3.zero, Quaternion.identity, parent);
        }
        var goal = goalsRecords.FirstOrDefault(g => g.GoalId == goalId);
        if (goal == null)
        {
            goal = goalsRecords.FirstOrDefault();
        }
        return Instantiate(goal.GoalPrefab, Vector3.zero, Quaternion.identity, parent);
    }

    /// <summary>
    /// Any collider leaving this object's trigger is destroyed and counts as a miss.
    /// </summary>
    protected void OnTriggerExit2D(Collider2D collision)
    {
        Destroy(collision.gameObject);
        Miss();
    }

    public void Hit(GameObject goalObject)
    {
        OnGoalHit();
        destroyedGoalsCount++;
        cheerfulWords.IncreaseValue(goalObject.transform.position);
        // Read before OnMiniLevelComplete, which can move currentSegment on to the next segment or
        // to null.
        bool bossHit = currentSegment != null && currentSegment.BossMode;
        segmentGoals.Remove(segmentGoals.FirstOrDefault(g => g.gameObject == goalObject));
        // Removing the last goal completes the segment before the rest of this method runs.
        if (!segmentGoals.Any())
        {   
            OnMiniLevelComplete();
        }
        // When every remaining goal has the same colour, the painter is narrowed to it: with two
        // red goals left it offers only red. An emptied list has no colours, so the painter is
        // left alone then.
        if (segmentGoals.Select(g => g.ColorData.ColorId).Distinct().Count() == 1)
        {
            painter.Init(new List<Data.Records.ColorData>() { segmentGoals.FirstOrDefault().ColorData });
        }

        if (ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Marksman, 1);
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Sniper, 1);
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Sharpshooter, 1);
            if (bossHit)
            {
                ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Unstoppable, 100);
                ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.EasyPeasy, 1);
            }
            // Captured per hit, so every hit starts its own check. With six hits inside four
            // seconds, the first hit's check sees five more and reports.
            int currentCount = destroyedGoalsCount;

            // QuickGun is granted when at least five more goals are destroyed within five seconds
            // of this hit.
            UniRx.Scheduler.Schedule(Scheduler.MainThread, Scheduler.MainThread.Now.AddSeconds(FAST_COMPLETE_SECONDS), () =>
            {
                if (destroyedGoalsCount - currentCount >= FAST_COMPLETE_GOALS_COUNT)
                {
                    ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.QuickGun, 100);
                }
            });
        }
    }

    /// <summary>
    /// Override point; the base version counts the hit in the progress view.
    /// </summary>
    protected virtual void OnGoalHit()
    {
        levelProgressViewData.HitGoals++;
    }

    protected virtual void OnMiniLevelComplete()
    {
        // ballCount == 1 means the segment was cleared with a single ball left.
        if (ballCount == 1 && ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.GetLucky, 100);
        }

        if (currentLevel <= 5)
        {
                AnalyticsSender.LogEvent(string.Format("{0}_{1}_{2}_complete", !currentSegment.BossMode ? "Level" : "Boss_Level", currentLevel, levelParameters.LevelSegments.IndexOf(currentSegment)), AnalyticsParameters.LevelNumber.ToString(), (int)currentLevel);
        }
        extraBallButton.SetActive(false);
        // Picks the first segment whose index is above the current one. Finishing the fifth of
        // five segments leaves null, which ends the level.
        currentSegment = levelParameters.LevelSegments.FirstOrDefault(e => levelParameters.LevelSegments.IndexOf(e) > levelParameters.LevelSegments.IndexOf(currentSegment));
        if (currentSegment == null)
        {
            ShowFinishScreen(true);
            // Balls still in flight after the win are no longer misses.
            finished = true;
            SpilTracking.LevelComplete(currentLevel.ToString()).Track();
        }
        else
        {
            if (ContainerManager.Contains<EffectsSystem>())
            {
                ContainerManager.Get<EffectsSystem>().Play("PanelHide");
            }
            ApplySegment();
        }
    }

    /// <summary>
    /// Awards 10 currency on both a win and a loss; a win also advances the account's level. Called
    /// only when an ApplicationManager is registered.
    /// </summary>
    protected virtual void SaveProgress(bool won)
    {
        ContainerManager.Get<ApplicationManager>().PlayerAccount.IncreaseCurrency(10);
        if (!won)
        {
            ContainerManager.Get<ApplicationManager>().PlayerAccount.IncreaseFailedLevels();
        }
        else
        {
            ContainerManager.Get<ApplicationManager>().PlayerAccount.IncreaseLevel();
            if (currentLevel == 1)
            {
                AnalyticsSender.LogEvent("Level 1 Complete", AnalyticsParameters.LevelNumber.ToString(), (int)currentLevel);
            }
            else
            {
                AnalyticsSender.LogEvent(AnalyticsEvents.LevelComplete, AnalyticsParameters.LevelNumber, (int)currentLevel);
            }
        }
        ContainerManager.Get<ApplicationManager>().SavePlayerAccount();
    }  

    /// <summary>
    /// With the delay, the music fades out and the result waits finishScreenDelay seconds on a
    /// scheduler that ignores timeScale, so it still fires while the game is paused.
    /// </summary>
    protected void ShowFinishScreen(bool won, bool showWithDelay = true)
    {
        isReady = false;
        if (missesCount == 0 && ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Canny, 100);
        }
        if (showWithDelay)
        {
            musicTweener = backgroundMusic.SmoothVolume(0 * (applicationSettings.IsMusicOn ? 1f : 0f), finishScreenDelay);
            UniRx.Scheduler.Schedule(Scheduler.MainThreadIgnoreTimeScale, Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(finishScreenDelay), () =>
            {
                OnFinishDelayComplete(won);
            });
        }
        else
        {
            OnFinishDelayComplete(won);
        }
    }

    private void OnFinishDelayComplete(bool won)
    {
        extraBallButton.gameObject.SetActive(false);
        // A loss gets one revive offer if a rewarded ad is ready; every other case saves progress
        // and shows the result.
        if (!won && !reviveUsed && rewardedVideoIsReady)
        {
            reviveUsed = true;
            HideAds();
            var levelFailedData = new LevelFailedView.LevelFailedViewData(currentLevel, currentLevel + 1, levelProgressViewData.CurrentProgress,
                levelParameters == null ? 0 : levelParameters.LevelSegments.Length, levelProgressViewData.HitGoals);
            // The first callback revives: it refills the balls, clears finished and restores
            // input. The second runs when the offer is declined or the video fails.
            ContainerManager.Get<IDisplayer>().Display(new ColorSpin.UI.ReviveView.ReviveViewData(() =>
            {
                musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);
                ballCount = globalSettings.BallsCount;
                levelProgressViewData.BallsLeft = ballCount;
                finished = false;
                isReady = true;
                if (ContainerManager.Contains<AchievementsManager>())
                {
                    ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Survivor, 1);
                }
                rewardedVideoIsReady = false;
                extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
            }, videoFailed =>
            {  
                if (!videoFailed && ContainerManager.Contains<AdvertisementManager>() && ContainerManager.Get<AdvertisementManager>().IsAvailable && ContainerManager.Get<AdvertisementManager>().InterstitialNeed)
                {
                    
                    // The board is scaled to zero so it is hidden behind the interstitial and the
                    // lose screen.
                    transform.localScale = Vector3.zero;
                    var interstitialAd = ContainerManager.Get<AdvertisementManager>().GetAdvertisement(AdvertisementPlaces.Every3rdDeath);
                    if (interstitialAd != null)
                    {
                        // Each handler only clears the other; neither affects the lose screen,
                        // which is already shown.
                        interstitialAd.OnAdFailedToLoad = () => { interstitialAd.OnAdClosed = null; };
                        interstitialAd.OnAdClosed = () => { interstitialAd.OnAdFailedToLoad = null; };
                        // Calls back into this method with no delay. reviveUsed is now true, so
                        // the lose screen is shown at once, before the interstitial opens.
                        ShowFinishScreen(false, false);
                        interstitialAd.Show();
                        ContainerManager.Get<AdvertisementManager>().OnInterstitialShowen();
                    }
                    else
                    {
                        ShowFinishScreen(false, false);
                    }
                }
                else
                {
                    ShowFinishScreen(false, false);
                }
            }, levelFailedData));
        }
        else
        {
            ShowAds();

            if (ContainerManager.Contains<ApplicationManager>())
            {
                SaveProgress(won);
            }
            if(won)
            {
                var levelCompleteData = new LevelCompleteViewData(currentLevel, levelProgressViewData.HitGoals);
                ContainerManager.Get<IDisplayer>().Display(levelCompleteData);
                // Explorer is granted for winning level 5.
                if (ContainerManager.Contains<AchievementsManager>() && currentLevel == 5)
                {
                    ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Explorer, 100);
                }
            }
            else
            {
               ShowLoseScreen();
            }

        }
    }

    private void ShowLoseScreen()
    {
        // The failed view receives the next level number, the index of the segment reached, the
        // segment count (0 without level data) and the goals hit.
        var levelFailedData = new LevelFailedView.LevelFailedViewData(currentLevel, currentLevel + 1, levelProgressViewData.CurrentProgress,
            levelParameters == null ? 0 : levelParameters.LevelSegments.Length, levelProgressViewData.HitGoals);
        ContainerManager.Get<IDisplayer>().Display(levelFailedData);
    }

    public void Miss()
    {
        if(finished)
        {
            return;
        }
        missesCount++;
        // For example, with BallsCount 3 the third miss in a segment brings the count to 0 and
        // ends the attempt.
        ballCount--;
        levelProgressViewData.BallsLeft = ballCount;
        // After every miss the extra-ball button is shown if a rewarded ad is ready.
        extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
        if (ballCount <= 0)
        {
            levelProgressViewData.BallsLeft = 0;
            SpilTracking.LevelFailed(currentLevel.ToString()).Track();
            // On level 1 the balls are refilled instead of ending the level; later levels go to
            // the finish screen.
            if (!CheckTryAgainAvailable())
            {
                ShowFinishScreen(false);
                // Set after scheduling the finish, so later balls no longer count as misses.
                finished = true;
            }
        }
    }

    protected virtual bool CheckTryAgainAvailable()
    {
        if (currentLevel == 1)
        {
            isReady = false;
            tryAgainView.gameObject.SetActive(true);
            // Both fades start now; the fade-out is delayed 1.5 s so it follows the fade-in, and
            // its completion refills the balls and turns input back on.
            tryAgainView.DOFade(1, 1.5f);
            tryAgainView.DOFade(0, 0.5f).SetDelay(1.5f).OnComplete(() =>
            {
                tryAgainView.gameObject.SetActive(false);
                ballCount = globalSettings.BallsCount;
                levelProgressViewData.BallsLeft = ballCount;
                isReady = true;
            });
            return true;
        }
        return false;
    }

    protected void OnVideoRewardGot()
    {
        rewardedVideoIsReady = false;
        extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
        // The reward adds one ball to the current count instead of refilling it.
        ballCount += 1;
        levelProgressViewData.BallsLeft = ballCount;
        AnalyticsSender.LogEvent(AnalyticsEvents.ExtraBallUse, AnalyticsParameters.LevelNumber, (int)currentLevel);
        if (ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Bombardment, 1);
        }
        // A new rewarded ad is requested at once, so the button can come back when it is ready.
        rewardedAds = reviveView.RequestReward(() => { rewardedVideoIsReady = true; });
        if (rewardedAds != null)
        {
            rewardedAds.OnAdRewarded = () => { OnVideoRewardGot(); };
            rewardedAds.OnAdClosed = () => { OnVideoClosed(); };
            rewardedAds.OnAdFailedToLoad = () =>
            {
                rewardedVideoIsReady = false;
                extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
            };
        }
    }
    
    protected void OnVideoClosed()
    {
        // Closing an ad also requests a fresh one; readiness returns only through the
        // RequestReward callback.
        rewardedVideoIsReady = false;
        rewardedAds = reviveView.RequestReward(() => { rewardedVideoIsReady = true; });
        if (rewardedAds != null)
        {
            rewardedAds.OnAdRewarded = () => { OnVideoRewardGot(); };
            rewardedAds.OnAdClosed = () => { OnVideoClosed(); };
            rewardedAds.OnAdFailedToLoad = () =>
            {
                rewardedVideoIsReady = false;
                extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
            };
        }
    }

    public void ShowAds()
    {
        if (ContainerManager.Contains<AdvertisementManager>() && ContainerManager.Get<AdvertisementManager>().IsAvailable && bottomBanner != null)
        {
            bottomBanner.Show();
        }
        // The extra-ball button stays visible only while a rewarded ad is ready.
        if(!rewardedVideoIsReady)
            extraBallButton.SetActive(false);
    }

    public void HideAds()
    {
        if (bottomBanner != null)
        {
            bottomBanner.Hide();
        }
    }
    protected void OnPauseValueChanged(bool isPaused)
    {
        // Resuming fades back to the stored volume, while pausing mutes at once.
        if (isPaused == false)
        {
            musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);
        }
        else
        {
            backgroundMusic.volume = 0f;
        }
    }

    protected void OnMusicVolumeChanged()
    {
        // Turning music off sets the volume to 0 at once; turning it on multiplies the current
        // volume by 1.
        backgroundMusic.volume = backgroundMusic.volume * (applicationSettings.IsMusicOn ? 1f : 0f);
    }
}
