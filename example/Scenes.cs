// Part of the example, which plays the engine's part: a builder for each scene of ApplicationScenes
// that creates the objects the game's code expects, with the serialized fields and button wiring a
// scene would hold. Art is blank placeholders.
using System.Collections.Generic;
using System.Linq;
using ColorSpin.Application;
using ColorSpin.UI;
using Common.Effects;
using Common.GUI;
using DG.Tweening;
using Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static Example.Wire;

namespace Example
{
    /// <summary>
    /// Each builder runs when SceneManager loads its scene. It creates the scene's root objects,
    /// fills serialized fields and button listeners, then activates the roots. The names given here
    /// are the ones Game looks objects up by, such as Gameplay, Panels and Painter.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Outer radius of the painter's three panel rings. Game.Ring steps frames until the ball
        /// is at least this far from Painter, then delivers its exit.
        /// </summary>
        public const float PainterRadius = 1.5f;

        /// <summary>Registers the scenes in build order and the prefabs.</summary>
        public static void Register()
        {
            // Prefabs are registered first so that the level builder can find Ball, PanelGoal and
            // the effect prefabs by name when it runs.
            Prefabs.Register();
            // Scene names come from the ApplicationScenes values, which are the same strings
            // Game.Start uses to load the installer.
            SceneManager.RegisterScene(ApplicationScenes.ApplicationInstaller.ToString(), BuildInstaller);
            SceneManager.RegisterScene(ApplicationScenes.MainMenu.ToString(), BuildMainMenu);
            // Both level scenes share one builder; the flag only decides which gameplay component
            // is added.
            SceneManager.RegisterScene(ApplicationScenes.LevelTemplate.ToString(), () => BuildLevel(false));
            SceneManager.RegisterScene(ApplicationScenes.EndlessMode.ToString(), () => BuildLevel(true));
        }

        /// <summary>
        /// Builds the installer scene: a loading view, a native window with an exit popup, and the
        /// launcher, which is given the loading view.
        /// </summary>
        private static void BuildInstaller()
        {
            var loading = Go("SceneLoadingView", null, typeof(RectTransform));
            var loadingImage = Image("Background", loading.transform);
            Text("Loading", loading.transform, "Loading...");
            var loadingView = loading.Add<SceneLoadingView>("loadingBackground", loadingImage, "hideOnAwake", false);

            var native = Go("NativeWindow", null, typeof(RectTransform));
            native.Add<NativeWindowView>("nativePopup", Popup("ExitPopup", native.transform));

            var launcher = Go("ApplicationLauncher");
            launcher.Add<ColorSpin.Application.ApplicationLauncher>("sceneLoadingView", loadingView);
            // All three roots are activated in one call, after their fields are set.
            Activate(loading, native, launcher);
        }

        /// <summary>
        /// The view is added before its buttons because each button's listener is a method of that
        /// view instance. Rate, Later and Never go into RateButtons; Yes and No go into
        /// DialogButtons.
        /// </summary>
        private static PopupView Popup(string name, Transform parent)
        {
            var popup = Go(name, parent, typeof(RectTransform));
            var title = Text("Title", popup.transform);
            var message = Text("Message", popup.transform);
            var rateButtons = Go("RateButtons", popup.transform, typeof(RectTransform));
            var dialogButtons = Go("DialogButtons", popup.transform, typeof(RectTransform));
            var view = popup.Add<PopupView>("titleText", title, "messageText", message, "rateButtons", rateButtons, "dialogButtons", dialogButtons);
            Button("RateButton", rateButtons.transform, view.OnRateButtonClicked);
            Button("LaterButton", rateButtons.transform, view.OnRemindButtonClicked);
            Button("NeverButton", rateButtons.transform, view.OnDeclineButtonClicked);
            Button("YesButton", dialogButtons.transform, view.OnYesButtonClicked);
            Button("NoButton", dialogButtons.transform, view.OnNoButtonClicked);
            return view;
        }

        /// <summary>
        /// With a menu, the close button calls menu.HideSettings. Without one, as in a level, the
        /// view also gets a Home button and closes through its own Hide.
        /// </summary>
        private static SettingsView Settings(Transform parent, PauseView pauseView, MainMenuView menu)
        {
            var settings = Go("SettingsView", parent, typeof(RectTransform));
            var blocks = Go("Blocks", settings.transform, typeof(RectTransform));
            // The AnimatedBlocks component is added to the same settings object and given the
            // Blocks transform.
            var view = settings.Add<SettingsView>(
                "soundButton", Button("SoundButton", blocks.transform),
                "musicButton", Button("MusicButton", blocks.transform),
                "soundOnSprite", Sprite("SoundOn"), "soundOffSprite", Sprite("SoundOff"),
                "deviceIdText", Text("DeviceId", settings.transform),
                "pauseView", pauseView,
                "animatedBlocks", settings.Add<AnimatedBlocks>("animatedBlocks", new[] { blocks.transform }));
            // These three buttons call methods of the view, so their fields can only be set once
            // the view exists.
            Set(view,
                "loginButton", Button("LoginButton", blocks.transform, view.OnLogin).gameObject,
                "logoutButton", Button("LogoutButton", blocks.transform, view.OnLogout).gameObject,
                "achievementsButton", Button("AchievementsButton", blocks.transform, view.OnAchievementsButtonClicked).gameObject);
            if (menu != null)
            {
                Button("CloseButton", settings.transform, menu.HideSettings);
            }
            else
            {
                Button("HomeButton", blocks.transform, view.OnHomeButtonClicked);
                Button("CloseButton", settings.transform, view.Hide);
            }
            return view;
        }

        /// <summary>
        /// The menu view is added first with no fields. Its buttons need its methods, and its
        /// settings view needs the menu itself.
        /// </summary>
        private static void BuildMainMenu()
        {
            var canvas = Go("Canvas", null, typeof(RectTransform));
            var menu = canvas.Add<MainMenuView>();
            var buttons = Go("Buttons", canvas.transform, typeof(RectTransform));
            // Play gets two listeners, in this order: the menu's handler passed to Button, then
            // the SceneLauncherButton that targets LevelTemplate.
            var play = Button("PlayButton", buttons.transform, menu.OnLevelButtonClicked);
            var playLauncher = play.gameObject.Add<SceneLauncherButton>("targetScene", ApplicationScenes.LevelTemplate, "ascyncLoad", true);
            play.onClick.AddListener(playLauncher.OnButtonClicked);
            // Endless is wired the same way but launches EndlessMode. The menu also keeps this
            // button as endlessModeButton.
            var endless = Button("EndlessButton", buttons.transform, menu.OnEndlessButtonClicked);
            var endlessLauncher = endless.gameObject.Add<SceneLauncherButton>("targetScene", ApplicationScenes.EndlessMode, "ascyncLoad", true);
            endless.onClick.AddListener(endlessLauncher.OnButtonClicked);
            Button("SettingsButton", buttons.transform, menu.ShowSettings);
            Button("ResetButton", buttons.transform, menu.OnTestButtonClicked);
            Button("PrivacyButton", buttons.transform, menu.ShowPrivacyPolicySettings);
            // NoAdsButton gets no listener from this builder.
            var noAds = Button("NoAdsButton", buttons.transform);
            noAds.gameObject.AddComponent<NoAdsButton>();

            var promo = Go("CrossPromoView", canvas.transform, typeof(RectTransform));
            var crossPromo = promo.Add<CrossPromoView>("videoPlayer", promo.AddComponent<VideoPlayer>(),
                "displayText", Text("PromoText", promo.transform), "hideOnAwake", false);
            Button("PromoPlayButton", promo.transform, crossPromo.OnPlayButtonClicked);

            var account = Go("PlayerAccountView", canvas.transform, typeof(RectTransform));
            var currency = Go("CurrencyView", account.transform, typeof(RectTransform));
            var currencyView = currency.Add<CurrencyView>("currencyCode", Text("CurrencyCode", currency.transform),
                "currencyAmount", Text("CurrencyAmount", currency.transform), "hideOnAwake", false);
            account.Add<PlayerAccountView>("currencyView", currencyView, "currentLevelText", Text("LevelText", account.transform),
                "endlessLevelText", Text("EndlessText", account.transform), "userIdText", Text("UserId", account.transform),
                "spilUserIdText", Text("SpilUserId", account.transform), "fullText", true, "hideOnAwake", false);

            // Set fills the menu's fields last. This closes the loop in which the settings view
            // was given the menu.
            Set(menu, "settingsView", Settings(canvas.transform, null, menu), "endlessModeButton", endless.gameObject,
                "buttons", buttons, "popupView", Popup("RatePopup", canvas.transform), "crossPromoView", crossPromo);
            Activate(canvas);
        }

        /// <summary>
        /// Builds both level scenes; the only difference is that GameplayEndlessMode is added when
        /// endless is true.
        /// </summary>
        private static void BuildLevel(bool endless)
        {
            var effects = Go("EffectsSystem");
            // Makes one entry for each id in Prefabs.EffectIds. Each entry pre-creates one
            // instance of the effect registered under id + "Effect".
            effects.Add<EffectsSystem>("effects", Prefabs.EffectIds.Select(id => new EffectData
            {
                Id = id,
                PreCreation = 1,
                Effect = ((GameObject)EngineHost.FindAsset(id + "Effect")).GetComponent<Effect>()
            }).ToArray());

            var camera = Go("Main Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);

            var canvas = Go("Canvas", null, typeof(RectTransform));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            canvas.AddComponent<Displayer>();
            // The pause view is built before revive because both the revive view and the level's
            // settings view hold it.
            var pause = Pause(canvas.transform);
            var revive = Revive(canvas.transform, pause);
            Progress(canvas.transform);
            Complete(canvas.transform);
            Failed(canvas.transform);
            var words = Go("CheerfulWordsView", canvas.transform, typeof(RectTransform));
            words.Add<CheerfulWordsView>("wordText", Text("Word", words.transform), "contentSizeFitter", words.AddComponent<ContentSizeFitter>(),
                "moveDuration", 1f, "showDelay", 0.5f, "mainCamera", camera, "mainCanvas", (RectTransform)canvas.transform);
            var tapLabel = Text("TapLabel", canvas.transform, "Tap to shoot").gameObject;
            var tryAgain = Go("TryAgainView", canvas.transform, typeof(RectTransform));
            Text("TryAgain", tryAgain.transform, "Try again");
            // The try-again view starts inactive and fully transparent.
            var tryAgainGroup = tryAgain.AddComponent<CanvasGroup>();
            tryAgainGroup.alpha = 0f;
            tryAgain.SetActive(false);
            var background = Go("Background", canvas.transform, typeof(RectTransform));
            // Sets three background colours and five gradient sprites, Gradient0 to Gradient4.
            var backgroundView = background.Add<BackgroundView>(
                "backgroundImage", new List<Image> { Image("BackgroundImage", background.transform) },
                "gradientImage", new List<Image> { Image("GradientImage", background.transform) },
                "backgroundColors", new[] { new Color(0.33f, 0.6f, 0.6f), new Color(0.4f, 0.3f, 0.6f), new Color(0.2f, 0.4f, 0.7f) },
                "backgroundGradients", Enumerable.Range(0, 5).Select(i => Sprite("Gradient" + i)).ToArray());
            // The pause button opens the level's settings view, which holds the pause view.
            var settingsButton = Button("PauseButton", canvas.transform);
            var settings = Settings(canvas.transform, pause, null);
            settingsButton.onClick.AddListener(settings.Show);

            var gameplayObject = Go("Gameplay");
            var gameplayTransform = gameplayObject.transform;
            var pointer = Go("Pointer", gameplayTransform);
            // Instantiate appends "(Clone)" to the copy's name, so it is renamed to Ball. It sits
            // under Pointer, not directly under Gameplay, so Game.BallInFlight does not count this
            // resting ball.
            var ball = Object.Instantiate((GameObject)EngineHost.FindAsset("Ball"), pointer.transform);
            ball.name = "Ball";
            var painter = Go("Painter", gameplayTransform);
            var painterPanels = new PanelDrawer[3];
            var renderers = new MeshRenderer[3];
            var glowRenderers = new MeshRenderer[3];
            var glowDrawers = new CircleDrawer[3];
            var glows = new GlowActivator[3];
            // Each of the three painter slots gets a panel ring from 1.2 to PainterRadius and a
            // glow ring from 1.5 to 1.6 with its own glow settings. The arrays keep slot i at
            // index i for Painting.
            for (int i = 0; i < 3; i++)
            {
                var zone = Go("PainterPanel" + i, painter.transform, typeof(MeshFilter), typeof(MeshRenderer));
                painterPanels[i] = zone.Add<PanelDrawer>("radiusIn", 1.2f, "radiusOut", PainterRadius);
                renderers[i] = zone.GetComponent<MeshRenderer>();
                var glow = Go("Glow" + i, painter.transform, typeof(MeshFilter), typeof(MeshRenderer));
                glowDrawers[i] = glow.Add<CircleDrawer>("meshFilter", glow.GetComponent<MeshFilter>(), "radiusIn", 1.5f, "radiusOut", 1.6f);
                glowRenderers[i] = glow.GetComponent<MeshRenderer>();
                glows[i] = glow.Add<GlowActivator>("settings", Prefabs.Glow());
            }
            var painting = painter.Add<Painting>("renderers", renderers, "panelDrawers", painterPanels, "glowRenderers", glowRenderers,
                "glowDrawers", glowDrawers, "glowActivators", glows, "glowLineSideGap", 2f);
            var panelsRoot = Go("Panels", gameplayTransform);
            var panels = new PanelDrawer[3];
            var masks = new CircleDrawer[3];
            // Each panel ring spans 3 to 4 and its mask spans 2.9 to 4.1, so the mask reaches 0.1
            // past the panel on both sides. Panels and masks are siblings under Panels, the object
            // Game.Goals searches.
            for (int i = 0; i < 3; i++)
            {
                var panel = Go("Panel" + i, panelsRoot.transform, typeof(MeshFilter), typeof(MeshRenderer));
                panels[i] = panel.Add<PanelDrawer>("radiusIn", 3f, "radiusOut", 4f);
                var mask = Go("Mask" + i, panelsRoot.transform, typeof(MeshFilter));
                masks[i] = mask.Add<CircleDrawer>("meshFilter", mask.GetComponent<MeshFilter>(), "radiusIn", 2.9f, "radiusOut", 4.1f);
            }
            // Adds five segment balls as direct children of Gameplay.
            var segmentBalls = Enumerable.Range(0, 5).Select(i => Go("SegmentBall" + i, gameplayTransform)).ToArray();
            var boss = Go("BossModeAnimation", canvas.transform, typeof(RectTransform));
            Text("BossText", boss.transform, "Boss!");
            var bossAnimation = boss.Add<DOTweenAnimation>("duration", 2f);
            boss.SetActive(false);
            // The extra ball button starts hidden. Its listener is added only once the gameplay
            // component exists.
            var extraBall = Button("ExtraBallButton", canvas.transform);
            extraBall.gameObject.SetActive(false);
            var wordsObject = Go("CheerfulWords", gameplayTransform);
            // CheerfulWords gets three words and two colours, with a target amount of 3 and a
            // reset time of 1.
            var cheerfulWords = wordsObject.Add<CheerfulWords>("targetAmount", 3, "resetTime", 1f,
                "words", new[] { "Great!", "Awesome!", "Perfect!" }, "colors", new[] { Color.white, new Color(1f, 0.8f, 0.2f) });
            // Both level particle objects start inactive.
            var particles = Enumerable.Range(0, 2).Select(i => Go("LevelParticles" + i, gameplayTransform)).ToArray();
            foreach (var p in particles) p.SetActive(false);
            var music = Go("Music").AddComponent<AudioSource>();
            music.volume = 0.2f;
            music.loop = true;

            // These name and value pairs are shared by both gameplay types, so the endless scene
            // gets the same wiring as a normal level.
            var fields = new object[]
            {
                "ball", ball.transform, "ballPrefab", EngineHost.FindAsset("Ball"), "pointer", pointer.transform, "painter", painting,
                "panels", panels, "stencilMasks", masks, "segmentBalls", segmentBalls,
                "pointerRotation", pointer.AddComponent<Rotate>(), "painterRotation", painter.AddComponent<Rotate>(),
                "panelsRotation", panelsRoot.AddComponent<Rotate>(), "panelGoalPrefab", EngineHost.FindAsset("PanelGoal"),
                "bossModeAnimation", bossAnimation, "extraBallButton", extraBall.gameObject, "tryAgainView", tryAgainGroup,
                "backgroundView", backgroundView, "tapLabel", tapLabel, "cheerfulWords", cheerfulWords, "levelParticles", particles,
                "reusableLevelsRules", Resources.Load<TextAsset>("ReusableLevelsRules"), "backgroundMusic", music,
                "pauseView", pause, "reviveView", revive
            };
            // GameplayEndlessMode is assigned to a Gameplay variable, so it derives from Gameplay.
            // Game finds either type through GetComponent<Gameplay>.
            Gameplay gameplay = endless ? gameplayObject.Add<GameplayEndlessMode>(fields) : gameplayObject.Add<Gameplay>(fields);
            extraBall.onClick.AddListener(gameplay.OnExtraBallButtonClicked);
            // The canvas root carries every view built under it.
            Activate(effects, camera.gameObject, canvas, music.gameObject, gameplayObject);
        }

        /// <summary>
        /// The 3, 2, 1 texts belong to a countdown that starts hidden. Its 3 s animation runs
        /// independent of time scale and matches the view's 3 s unpause time.
        /// </summary>
        private static PauseView Pause(Transform parent)
        {
            var pause = Go("PauseView", parent, typeof(RectTransform));
            var countdown = Go("Countdown", pause.transform, typeof(RectTransform));
            var texts = new List<Text> { Text("Three", countdown.transform, "3"), Text("Two", countdown.transform, "2"), Text("One", countdown.transform, "1") };
            var animation = countdown.Add<DOTweenAnimation>("duration", 3f, "isIndependentUpdate", true);
            countdown.SetActive(false);
            var view = pause.Add<PauseView>("objectsToHide", countdown, "tweenAnimation", animation, "textSequence", texts, "unpauseTime", 3f);
            // Completion is wired after the view exists because the listener is one of its
            // methods.
            animation.onComplete.AddListener(view.OnAnimationComplete);
            return view;
        }

        /// <summary>
        /// The revive view holds the pause view passed in, so Pause has to be built first.
        /// </summary>
        private static ReviveView Revive(Transform parent, PauseView pause)
        {
            var revive = Go("ReviveView", parent, typeof(RectTransform));
            var info = Go("ProgressInfo", revive.transform, typeof(RectTransform));
            var blocks = Go("Blocks", revive.transform, typeof(RectTransform));
            var view = revive.Add<ReviveView>("pauseView", pause, "timer", Text("Timer", revive.transform), "timerImage", Image("TimerImage", revive.transform),
                "currentLevelText", Text("CurrentLevel", info.transform), "nextLevelText", Text("NextLevel", info.transform),
                "progressText", Text("Progress", info.transform), "hitGoals", Text("HitGoals", info.transform),
                "progressPoints", Enumerable.Range(0, 5).Select(i => Image("Point" + i, info.transform).gameObject).ToArray(),
                "animatedBlocks", revive.Add<AnimatedBlocks>("animatedBlocks", new[] { blocks.transform }), "progressInfo", info);
            Button("ReviveButton", blocks.transform, view.OnReviveButtonClicked);
            Button("NoThanksButton", blocks.transform, view.OnCancelButtonClicked);
            return view;
        }

        /// <summary>
        /// Each of the five progress points is an image inside its own Slot. The view also gets
        /// five ball icons and a LevelCompleteSprite object.
        /// </summary>
        private static void Progress(Transform parent)
        {
            var progress = Go("LevelProgressView", parent, typeof(RectTransform));
            var points = Enumerable.Range(0, 5).Select(i => Image("Point" + i, Go("Slot" + i, progress.transform, typeof(RectTransform)).transform)).ToArray();
            progress.Add<LevelProgressView>("progressPoints", points, "currentLevelText", Text("CurrentLevel", progress.transform),
                "nextLevelText", Text("NextLevel", progress.transform), "hitGoals", Text("HitGoals", progress.transform),
                "balls", Enumerable.Range(0, 5).Select(i => Image("BallIcon" + i, progress.transform)).ToArray(),
                "levelCompleteSprite", Go("LevelCompleteSprite", progress.transform));
        }

        /// <summary>
        /// The continue button calls the view's OnWindowDelayCompleted directly.
        /// </summary>
        private static void Complete(Transform parent)
        {
            var complete = Go("LevelCompleteView", parent, typeof(RectTransform));
            Text("Title", complete.transform, "Level complete");
            var view = complete.Add<LevelCompleteView>("levelIndex", Text("LevelIndex", complete.transform), "hitGoals", Text("HitGoals", complete.transform));
            Button("ContinueButton", complete.transform, view.OnWindowDelayCompleted);
        }

        /// <summary>
        /// The failed view gets five progress points and a 1 s progress animation; its lobby button
        /// calls OnLobbyButtonClicked.
        /// </summary>
        private static void Failed(Transform parent)
        {
            var failed = Go("LevelFailedView", parent, typeof(RectTransform));
            Text("Title", failed.transform, "Level failed");
            var view = failed.Add<LevelFailedView>("currentLevelText", Text("CurrentLevel", failed.transform),
                "nextLevelText", Text("NextLevel", failed.transform), "progressText", Text("Progress", failed.transform),
                "hitGoals", Text("HitGoals", failed.transform), "progressAnimation", failed.Add<DOTweenAnimation>("duration", 1f),
                "progressPoints", Enumerable.Range(0, 5).Select(i => Image("Point" + i, failed.transform).gameObject).ToArray());
            Button("LobbyButton", failed.transform, view.OnLobbyButtonClicked);
        }
    }
}
