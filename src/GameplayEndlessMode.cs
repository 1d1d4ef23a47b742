/*
 * Runs endless mode as a chain of segments. Awake sets level 1, picks the first segment with
 * SetNextSegment and applies it. Each completed segment then raises currentLevel in
 * OnMiniLevelComplete and repeats the pick-and-apply cycle. Segments come in order from the first
 * endless-level record until its segments run out. After that they are random non-boss segments of
 * regular levels, whose goal form types are rebuilt. The best count of hit goals is saved once,
 * either when SaveProgress runs or, failing that, in OnDestroy, guarded by progressReported.
 */
using System;
using System.Linq;
using Analytic;
using ColorSpin.Advertisement;
using ColorSpin.Application;
using Common.Effects;
using Common.Extensions;
using Common.GUI;
using Container;
using DG.Tweening;
using Level;
using Common.Achievements;
using Common.Serialization;
using ColorSpin.UI;
using static ColorSpin.UI.LevelProgressView;
using Data.Records;
using ValviLix.UnityDatabase;
using SpilGames.Unity.Base.Implementations.Tracking;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Gameplay instance for endless mode.
/// </summary>
public class GameplayEndlessMode : Gameplay
{
    /// <summary>
    /// Level data record for endless mode.
    /// </summary>
    private EndlessModeLevelRecord targetLevelRecord;

    /// <summary>
    /// Was progress reported by OnDestroy or mini level complete.
    /// </summary>
    private bool progressReported;

    /// <summary>
    /// <see cref="MonoBehaviour"/>
    /// </summary>
    protected override void Awake()
    {
        // Resets the time scale so tweens and physics here run at normal speed whatever value it
        // held before.
        Time.timeScale = 1f;
        pauseView.PauseStateChanged += OnPauseValueChanged;
        // The configured volume is stored and the source muted, so the fade below can ramp from
        // silence up to the stored volume over 0.5 s, or stay silent when music is off.
        backgroundMusicVolume = backgroundMusic.volume;
        backgroundMusic.volume = 0f;
        // Loaded before SetNextSegment, whose random branch draws form-type offsets from these
        // goal records.
        this.goalsRecords = Database.RuntimeInstance.GetTable<GoalRecord>().Records;

        // currentLevel is 1-based; SetNextSegment maps it to segment index currentLevel - 1 of the
        // endless record.
        currentLevel = 1;
        SetNextSegment();

        this.ballBody = ball.GetComponent<Rigidbody2D>();
        this.levelProgressViewData = new LevelProgressViewData(currentLevel - 1, 0);
        ContainerManager.Get<IDisplayer>().Display(levelProgressViewData);
        ContainerManager.Get<IDisplayer>().Display(cheerfulWords);

        if (ContainerManager.Contains<ApplicationManager>())
        {
            applicationSettings = ContainerManager.Get<ApplicationManager>().ApplicationSettings;
            globalSettings = ContainerManager.Get<ApplicationManager>().GlobalSettings;
            // The tap hint is shown only while the saved endless best is 0 or 1.
            tapLabel.SetActive(ContainerManager.Get<ApplicationManager>().PlayerAccount.CurrentEndlessLevel <= 1);
        }

        // Re-runs OnMusicVolumeChanged whenever the music setting flips; the subscription is held
        // in musicVolumeDisposabe.
        musicVolumeDisposabe = applicationSettings.ObserveEveryValueChanged(s => s.IsMusicOn)
            .Subscribe(_ => OnMusicVolumeChanged());
        musicTweener = backgroundMusic.SmoothVolume(backgroundMusicVolume * (applicationSettings.IsMusicOn ? 1f : 0f), 0.5f);

        ApplySegment();
        // The ball count is set from global settings here and again each time a segment's appear
        // tween completes.
        ballCount = globalSettings.BallsCount;
        levelProgressViewData.BallsLeft = ballCount;

        if (ContainerManager.Contains<AdvertisementManager>())
        {
            // rewardedVideoIsReady becomes true only through this callback; a later load failure
            // clears it and hides the extra-ball button.
            this.rewardedAds = this.reviveView.RequestReward(() => { rewardedVideoIsReady = true; });
            if (this.rewardedAds != null)
            {
                this.rewardedAds.OnAdRewarded = () => { OnVideoRewardGot(); };
                this.rewardedAds.OnAdClosed = () => { OnVideoClosed(); };
                this.rewardedAds.OnAdFailedToLoad = () =>
                {
                    rewardedVideoIsReady = false;
                    extraBallButton.gameObject.SetActive(rewardedVideoIsReady);
                };
            }

            // The banner is requested at once and shown from its load callback, so nothing appears
            // until it has loaded.
            if (ContainerManager.Get<AdvertisementManager>().IsAvailable)
            {
                bottomBanner = ContainerManager.Get<AdvertisementManager>()
                    .GetAdvertisement(AdvertisementPlaces.DefaultBanner);
                if (bottomBanner != null)
                {
                    bottomBanner.RequestAd();
                    bottomBanner.OnAdLoaded = bottomBanner.Show;
                }
            }
        }

        // Random.Range with int bounds excludes the maximum, so the background index is 0 to 13;
        // LoadSegment uses it to choose the color scheme.
        backgroundIndex = backgroundView.ShowLevel((uint) Random.Range(0, 14));
        SpilTracking.EndlessModeStart().Track();

        if(ContainerManager.Contains<SceneLoadingView>())
        {
            ContainerManager.Get<SceneLoadingView>().Hide();
        }
        
        // Turns on one randomly chosen particle object from levelParticles.
        levelParticles.Random().SetActive(true);
    }

    /// <summary>
    /// <see cref="MonoBehaviour"/>
    /// </summary>
    protected override void OnDestroy()
    {
        // Saves as a loss only when SaveProgress has not already run, so leaving mid-run still
        // records the best without sending the end event twice.
        if (!progressReported)
        {
            SaveProgress(false);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// <see cref="Gameplay"/>
    /// </summary>
    protected override bool CheckTryAgainAvailable()
    {
        // Tells the base gameplay that endless mode never offers a try-again.
        return false;
    }

    /// <summary>
    /// <see cref="Gameplay"/>
    /// </summary>
    protected override void SaveProgress(bool won)
    {
        // Without an ApplicationManager nothing is saved or tracked, and progressReported stays
        // false.
        if (!ContainerManager.Contains<ApplicationManager>())
        {
            return;
        }

        // Keeps the stored endless best as a maximum: with 7 stored, 5 hit goals leave 7, while 9
        // raise it to 9. The won flag does not change this.
        if (ContainerManager.Get<ApplicationManager>().PlayerAccount.CurrentEndlessLevel < levelProgressViewData.HitGoals)
        {
            ContainerManager.Get<ApplicationManager>().PlayerAccount.SetCurrentEndlessLevel((uint)levelProgressViewData.HitGoals);
        }

        SpilTracking.EndlessModeEnd(levelProgressViewData.HitGoals).Track();
        ContainerManager.Get<ApplicationManager>().SavePlayerAccount();
        // Marks the run as reported so OnDestroy does not save again.
        this.progressReported = true;
    }

    /// <summary>
    /// <see cref="Gameplay"/>
    /// </summary>
    protected override void LoadSegment()
    {
        // Any exception is logged by message only, and every step after the one that threw is
        // skipped, including the appear tween that sets isReady.
        try
        {
            var schemes = Database.RuntimeInstance.GetTable<SchemeRecord>().Records;
            // The scheme index combines background and segment position: background 3 and segment
            // 2 give 3 * 5 + 2 = 17. When nothing matches, the first scheme is used.
            var scheme = schemes.FirstOrDefault(s =>
                    s.SchemeIndex == backgroundIndex * 5 + levelParameters.LevelSegments.IndexOf(currentSegment)) ??
                schemes.FirstOrDefault();

            // Pointer, painter and the panels' shared parent are reset to zero rotation so the
            // angles below are laid out from a fixed orientation.
            this.pointer.transform.rotation = Quaternion.Euler(Vector3.zero);
            this.painter.transform.rotation = Quaternion.Euler(Vector3.zero);
            this.panels.FirstOrDefault().transform.parent.rotation = Quaternion.Euler(Vector3.zero);
            // Assumes this.panels has at least as many entries as the segment has panels.
            for (int j = 0; j < this.currentSegment.Panels.Length; j++)
            {
                var panelParameters = this.currentSegment.Panels[j];
                var panel = this.panels[j];
                panel.gameObject.SetActive(true);
                panel.Init(panelParameters.StartingAngle, panelParameters.EndingAngle);
                float panelSize = panelParameters.EndingAngle - panelParameters.StartingAngle;
                // Each target in a panel gets an equal sector: a 0–90° panel with 3 targets has
                // 30° sectors.
                var sectorSize = panelSize / panelParameters.TargetTypes.Sum(t => t.Count);
                // Partial panels centre goals in their sectors (15°, 45° and 75° in that example).
                // A full 360° panel starts at 0, so 4 goals sit at 0°, 90°, 180° and 270°.
                var currentAngle = panelSize < 360f ? sectorSize / 2f : 0f;
                for (int i = 0; i < panelParameters.TargetTypes.Length; i++)
                {
                    var target = panelParameters.TargetTypes[i];
                    for (var k = 0; k < target.Count; k++)
                    {
                        // The number in FormType, as a string, names the goal to create, and the
                        // goal is parented under the panels' parent.
                        var goalContainer = this.CreateGoal(target.FormType.ToString(), panel.transform.parent);
                        goalContainer.transform.localPosition = Vector3.zero;
                        var goal = goalContainer.GetComponentInChildren<Goal>();
                        goalContainer.transform.rotation =
                            Quaternion.Euler(0f, 0f, panelParameters.StartingAngle + currentAngle);
                        currentAngle += sectorSize;
                        if (goal != null)
                        {
                            // A goal gets the scheme color matching its ColorId, or else the
                            // scheme's first color. With no onHit and the default hit count, one
                            // matching hit destroys it.
                            goal.Init(
                            scheme.Colors.FirstOrDefault(c => c.ColorId == target.ColorId) ?? scheme.Colors.FirstOrDefault(),
                            null);
                            this.segmentGoals.Add(goal);
                        }
                    }
                }
            }

            // The painter receives only the scheme colors that some goal in this segment uses, in
            // scheme order, so every color it paints onto balls has a target.
            var goalColors = this.currentSegment.Panels.SelectMany(p => p.TargetTypes.Select(t => t.ColorId));
            painter.Init(
                scheme.Colors.Where(c => goalColors.Contains(c.ColorId)).Distinct());
            // The segment becomes playable only when the scale tween completes: isReady is set,
            // physics simulation resumes and balls are refilled.
            transform.DOScale(Vector3.one, animationDuration)
                .OnComplete(() =>
                {
                    isReady = true;
                    Physics2D.autoSimulation = true;
                    ballCount = globalSettings.BallsCount;
                    levelProgressViewData.BallsLeft = ballCount;
                });
            // Start and complete analytics events are sent only for the first five levels; the
            // event name embeds the level and the segment index.
            if (currentLevel <= 5)
            {
                AnalyticsSender.LogEvent($"Endless_{currentLevel}_{levelParameters.LevelSegments.IndexOf(currentSegment)}_start", AnalyticsParameters.LevelNumber.ToString(), (int) currentLevel);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
    
    /// <summary>
    /// <see cref="Gameplay"/>
    /// </summary>
    protected override void OnMiniLevelComplete()
    {
        extraBallButton.SetActive(false);
        if (currentLevel <= 5)
        {
            AnalyticsSender.LogEvent($"Endless_{currentLevel}_{levelParameters.LevelSegments.IndexOf(currentSegment)}_complete", AnalyticsParameters.LevelNumber.ToString(), (int) currentLevel);
        }
        // The level is raised before SetNextSegment, so level 2 reads segment index 1 of the
        // endless record.
        currentLevel++;
        SetNextSegment();
        if (ContainerManager.Contains<EffectsSystem>())
        {
            ContainerManager.Get<EffectsSystem>().Play("PanelHide");
        }
        ApplySegment();
    }

    protected override void OnGoalHit()
    {
        base.OnGoalHit();
        // Every goal hit adds one to the progress of both achievements, on top of the base
        // handling.
        if (ContainerManager.Contains<AchievementsManager>())
        {
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.FirstRate, 1);
            ContainerManager.Get<AchievementsManager>().ReportProgress(AchievementsNames.Outstanding, 1);
        }
    }

    private void SetNextSegment()
    {
        var endlessLevels = Database.RuntimeInstance.GetTable<EndlessModeLevelRecord>().Records;
        // Only the first endless-level record is ever used.
        var targetEndlessLevel = endlessLevels.FirstOrDefault();

        // Scripted segments are used while currentLevel is within that record's segment count:
        // with 10 segments, levels 1 to 10 take segments 0 to 9 and level 11 onward is random.
        // Without an ApplicationManager the random branch is always taken.
        if (ContainerManager.Contains<ApplicationManager>() &&
            targetEndlessLevel != null &&
            currentLevel <= targetEndlessLevel.LevelParameters.LevelSegments.Count())
        {
            // The JSON round-trip makes a deep copy, so later edits leave the database record
            // unchanged.
            this.levelParameters = JsonSerializer.Deserialize<LevelParameters>(JsonSerializer.Serialize(targetEndlessLevel.LevelParameters));
            this.currentSegment = this.levelParameters.LevelSegments[currentLevel - 1];
        }
        else
        {
            this.levelParameters = JsonSerializer.Deserialize<LevelParameters>(JsonSerializer.Serialize(Database.RuntimeInstance.GetTable<LevelRecord>().Records.Random().LevelParameters));
            // Boss segments are excluded from random picks.
            this.currentSegment = this.levelParameters.LevelSegments
                .Where(s => !s.BossMode)
                .Random();
            // GoalId and ColorId are parsed as integers, so non-numeric values throw
            // FormatException.
            int randomOffset = Int32.Parse(goalsRecords.Random().GoalId);

            for (var i = 0; i < currentSegment.Panels.Length; i++)
            {
                var panel = currentSegment.Panels[i];
                for (var j = 0; j < panel.TargetTypes.Length; j++)
                {
                    int goalId = randomOffset + Int32.Parse(panel.TargetTypes[j].ColorId);
                    // Form type is offset plus color number, capped at the goal-record count:
                    // offset 4 and color 3 give 7, which becomes 5 when there are 5 goal records.
                    if (goalId > goalsRecords.Count())
                    {
                        goalId = Mathf.Clamp(goalId, 0, goalsRecords.Count());
                    }
                    // Writes into the copy of the record's segment, so the record keeps its form types.
                    panel.TargetTypes[j].FormType = goalId;
                }
            }
        }
    }
}
