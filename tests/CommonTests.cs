/*
 * Tests the shared Common services directly, each from a fresh game. It covers the input manager
 * and its strategies, the type-keyed container and per-type event dispatchers. It also covers
 * SaverAndLoader over PlayerPrefs, internal files and resources, and the collection extensions.
 * Dispose releases the keys the input test holds, so they do not carry into other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ColorSpin.Application;
using Common.Control;
using Common.Control.Strategy;
using Common.EventsSystem;
using Common.Extensions;
using Common.Serialization;
using Container;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Common services the game carries: input, container, events, saving, collections.</summary>
    public sealed class CommonTests : IDisposable
    {
        public CommonTests()
        {
            TestGame.Fresh();
        }

        public void Dispose()
        {
            Input.SetKeyHeld(KeyCode.W, false);
            Input.SetKeyHeld(KeyCode.D, false);
        }

        [Fact]
        public void TheInputManagerPollsItsStrategyEveryFrameAndDisposesTheOldOne()
        {
            var input = new InputManager();
            int changes = 0;
            input.StrategyChanged += () => changes++;
            input.ApplyStrategy(new KeyboardStrategy());
            var directions = new List<Vector2>();
            var mouse = new List<Vector2>();
            input.GetStrategy().LeftManipulatorDirectionChanged += directions.Add;
            input.GetStrategy().RightManipulatorDirectionChanged += mouse.Add;

            Input.SetKeyHeld(KeyCode.W, true);
            Input.SetKeyHeld(KeyCode.D, true);
            EngineHost.Tap(new Vector2(10, 20));
            EngineHost.Frame(0.1f);
            // Holding W and D gives the left direction (1, 1), and the tap position (10, 20)
            // becomes the right-hand direction, both after one frame.
            Assert.Equal(new Vector2(1, 1), directions.Last());
            Assert.Equal(new Vector2(10, 20), mouse.Last());

            input.ApplyStrategy(new VirtualJoystickStrategy());
            // Each ApplyStrategy call raises StrategyChanged, hence 2.
            Assert.Equal(2, changes);
            int buttons = 0;
            input.GetStrategy().AltRightButtonDown += () => buttons++;
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown(InputManager.ALT_RIGHT_BUTTON_NAME);
            EngineHost.Frame(0.1f);
            EngineHost.Frame(0.1f);
            // The button stays down over two frames but is counted as one press.
            Assert.Equal(1, buttons);
            // The old keyboard strategy reports nothing after the switch, even with W and D still
            // held, so directions keeps its one entry.
            Assert.Single(directions);

            ((IDisposable)input).Dispose();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(InputManager.ALT_RIGHT_BUTTON_NAME);
        }

        private sealed class Item : IContainerItem
        {
            public bool Disposed;
            public Type ItemType => typeof(Item);
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void TheContainerKeepsTheFirstOfATypeAndClearDisposesEverything()
        {
            var first = new Item();
            var second = new Item();
            ContainerManager.Add(first);
            ContainerManager.Add(second);
            // Add ignores a second item of a type already held; only AddOrReplace swaps it.
            Assert.Same(first, ContainerManager.Get<Item>());
            ContainerManager.AddOrReplace(second);
            Assert.Same(second, ContainerManager.Get<Item>());

            ContainerManager.Remove<Item>();
            Assert.False(ContainerManager.Contains(typeof(Item)));
            Assert.Null(ContainerManager.Get<Item>());
            // With nothing stored, Get given an item hands back the item passed in.
            Assert.Same(first, ContainerManager.Get(first));

            ContainerManager.Add(first);
            ContainerManager.Clear();
            Assert.True(first.Disposed);
            // Clear disposes only what the container holds at that moment; second was removed
            // earlier and stays undisposed.
            Assert.False(second.Disposed);
        }

        [Fact]
        public void EachEventTypeHasItsOwnDispatcher()
        {
            int heard = 0;
            Action listener = () => heard++;
            EventHolder<GlobalEvents>.Dispatcher.AddListener(GlobalEvents.CarUpgrade, listener);
            // A TutorialSteps broadcast does not reach the GlobalEvents listener, and the
            // broadcast after RemoveListener goes unheard, leaving one call.
            EventHolder<Common.Tutorial.TutorialSteps>.Dispatcher.Broadcast(Common.Tutorial.TutorialSteps.Input);
            EventHolder<GlobalEvents>.Dispatcher.Broadcast(GlobalEvents.CarUpgrade);
            EventHolder<GlobalEvents>.Dispatcher.RemoveListener(GlobalEvents.CarUpgrade, listener);
            EventHolder<GlobalEvents>.Dispatcher.Broadcast(GlobalEvents.CarUpgrade);
            Assert.Equal(1, heard);
        }

        [Fact]
        public void SavedDataLoadsBackFromPrefsFilesAndResources()
        {
            SaverAndLoader.Save("settings", new ApplicationSettings { Volume = 0.5f });
            SaverAndLoader.Save("count", 3);
            SaverAndLoader.Save("ratio", 0.25f);
            Assert.Equal(0.5f, SaverAndLoader.Load<ApplicationSettings>("settings").Volume);
            Assert.Equal(3, SaverAndLoader.Load("count", 0));
            Assert.Equal(0.25f, SaverAndLoader.Load("ratio", 0f));
            // A key never saved loads as null for a class type.
            Assert.Null(SaverAndLoader.Load<ApplicationSettings>("missing"));
            SaverAndLoader.RemoveData("count");
            Assert.False(SaverAndLoader.HasData("count"));

            SaverAndLoader.SaveToInternalStorage("note.txt", "kept");
            Assert.Equal("kept", SaverAndLoader.LoadFromInternalStorage("note.txt"));
            Assert.Equal("kept", SaverAndLoader.LoadAllFromInternalStorage()["note.txt"]);

            Assert.StartsWith("6,3", SaverAndLoader.LoadFromResources("ReusableLevelsRules"));
            // A resource that does not exist loads as an empty string, not null.
            Assert.Equal(string.Empty, SaverAndLoader.LoadFromResources("Missing"));
        }

        [Fact]
        public void CollectionHelpersPickShuffleAndWrap()
        {
            var items = new[] { 1, 2, 3, 4 };
            Assert.Equal(items, items.Shuffle(new System.Random(3)).OrderBy(i => i));
            // NextOf wraps from the last item to the first, and for a value not in the list (9)
            // also gives the first; PrevOf wraps from the first to the last.
            Assert.Equal(1, items.NextOf(4));
            Assert.Equal(1, items.NextOf(9));
            Assert.Equal(4, items.PrevOf(1));
            Assert.Equal(2, items.IndexOf(3));
            // On an empty sequence Max gives int.MinValue and Random gives the default, 0.
            Assert.Equal(int.MinValue, Common.Extensions.CollectionExtensions.Max(new int[0], i => i));
            Assert.Equal(0, new int[0].Random());
            Assert.Equal(10f, Common.Extensions.CollectionExtensions.Sum(items, i => (float)i));

            var weighted = Enumerable.Range(0, 200).Select(_ => new[] { 1, 3 }.Random(i => (float)i)).ToList();
            // With weights 1 and 3, the item 3 should come up about 3 times in 4, near 150 of 200
            // draws; the range 120 to 180 leaves room for chance.
            Assert.InRange(weighted.Count(w => w == 3), 120, 180);
            Assert.Contains(items.Random(new System.Random(1)), items);
        }
    }
}
