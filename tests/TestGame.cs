using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ColorSpin.Application;
using Container;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh start of the game in this process: new save folder, no settings, the engine and the
    /// game's static state as a new process would have them.
    /// </summary>
    public static class TestGame
    {
        public static string DataDir { get; private set; }

        public static void Fresh()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            foreach (var setting in new[] { "SPIL_REMOTE_CONFIG", "PLAY_GAMES_PLAYER", "KEY_VALUE_STORE_URL" })
            {
                Environment.SetEnvironmentVariable(setting, null);
            }
            Restart();
            // No cross-promotion unless a test sets one: the built-in list names hosts off this machine.
            RemoteConfig("{\"Global_Settings\":{\"CrossPromoList\":[]}}");
        }

        /// <summary>As the process ends and starts again: what is in memory goes, the save folder stays.</summary>
        public static void Restart()
        {
            ContainerManager.Clear();
            EngineHost.Reset();
            PlayerPrefs.Save();
            PlayerPrefs.Reload();
            SetStatic(typeof(ValviLix.UnityDatabase.Database), "runtimeInstance", null);
            SetStatic(typeof(ColorSpin.UI.MainMenuView), "firstLaunch", true);
            SetStatic(typeof(ColorSpin.UI.CrossPromoView), "firstLaunch", true);
            SetStatic(typeof(ColorSpin.UI.CrossPromoView), "currentData", null);
            SetStatic(typeof(ColorSpin.Application.Services.ScenesLoader), "isLoading", false);
            Gameplay.isReady = false;
            ColorSpin.UI.NativeWindowView.OnBackButtonClicked = null;
            UnityEngine.Random.InitState(7);
        }

        private static void SetStatic(Type type, string field, object value) =>
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

        /// <summary>Writes a remote config file and points the SDK stand-in at it.</summary>
        public static void RemoteConfig(string json)
        {
            var file = Path.Combine(DataDir, "remote-config.json");
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(file, json);
            Environment.SetEnvironmentVariable("SPIL_REMOTE_CONFIG", file);
        }

        /// <summary>Starts the online storage stand-in on a free loopback port and points the game at it.</summary>
        public static KeyValueStore.Server OnlineStorage()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("KEY_VALUE_STORE_URL", url);
            return new KeyValueStore.Server(url);
        }

        /// <summary>Runs frames until the condition holds or the time runs out; says whether it held.
        /// In real time, each frame also waits its length, for answers from other threads.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 20f, bool realTime = false)
        {
            for (float passed = 0f; passed < seconds; passed += Example.Game.FrameTime)
            {
                if (condition()) return true;
                if (realTime) System.Threading.Thread.Sleep((int)(Example.Game.FrameTime * 1000));
                EngineHost.Frame(Example.Game.FrameTime);
            }
            return condition();
        }

        /// <summary>Starts the game as the example does and waits for the main menu.</summary>
        public static void StartToMenu()
        {
            Example.Game.Start();
            Assert.True(RunUntil(() => Example.Game.SceneName == "MainMenu" && Example.Game.Find("PlayButton") != null, 15f));
            Example.Game.Wait(2f);
        }

        /// <summary>From the menu, loads a level and waits until the segment takes taps.</summary>
        public static void PlayLevel(string button = "PlayButton")
        {
            Assert.True(Example.Game.Click(button));
            Assert.True(RunUntil(() => Gameplay.isReady, 10f));
        }

        /// <summary>Fails on any exception a message, callback or tween threw and the engine logged.</summary>
        public static void AssertNoExceptions()
        {
            Assert.DoesNotContain(Debug.Errors, e => e.Contains(" at "));
        }

        public static ApplicationManager Manager => ContainerManager.Get<ApplicationManager>();
    }
}
