/*
 * Tests the game's small UI views by building each one as GameObjects through Wire and setting
 * fields from name/value pairs. Each test then drives the view through Show, Hide and other public
 * calls, and moves engine time with EngineHost. The constructor and Dispose bracket every test
 * with TestGame calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorSpin.UI;
using Common.DamageSystem;
using Common.Economics;
using Example;
using Level;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The game's smaller views, laid out as a scene holds them and driven through their public calls.</summary>
    public sealed class ViewTests : IDisposable
    {
        public ViewTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test
            // body.
            TestGame.Fresh();
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, so this check runs once the test body has
            // finished.
            TestGame.AssertNoExceptions();
        }

        /// <summary>
        /// The fields array holds alternating names and values, and the root is activated only
        /// after the component is wired.
        /// </summary>
        private static T View<T>(string name, params object[] fields) where T : Component
        {
            var root = Wire.Go(name, null, typeof(RectTransform));
            var view = root.Add<T>(fields);
            root.SetActive(true);
            return view;
        }

        [Fact]
        public void CheerfulWordsComeAtTheTargetCountOfQuickHitsAndShowFading()
        {
            // A target of two hits within a reset time of one second means the word appears on the
            // second quick hit.
            var words = View<CheerfulWords>("Words", "targetAmount", 2, "resetTime", 1f, "words", new[] { "Great!" }, "colors", new[] { Color.white });
            var canvas = Wire.Go("Canvas", null, typeof(RectTransform));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1000, 2000);
            var camera = Wire.Go("Camera").AddComponent<Camera>();
            var text = Wire.Text("Word", canvas.transform);
            var view = canvas.Add<CheerfulWordsView>("wordText", text, "contentSizeFitter", canvas.AddComponent<ContentSizeFitter>(),
                "moveDuration", 1f, "showDelay", 0.5f, "offsetDistance", 0f, "mainCamera", camera, "mainCanvas", (RectTransform)canvas.transform);
            canvas.SetActive(true);
            view.Show(words);

            // The first hit is followed by 1.1 s of time, which is past resetTime, so the next hit
            // starts the count again and shows nothing yet.
            words.IncreaseValue(Vector3.zero);
            EngineHost.Run(1.1f, 0.1f);
            words.IncreaseValue(Vector3.zero);
            Assert.Equal(string.Empty, text.text);
            // This is the second hit within the reset time, so the word is shown for this hit
            // position.
            words.IncreaseValue(new Vector3(1.40625f, 0, 0));
            Assert.Equal("Great!", text.text);
            // The word starts fully transparent because showDelay is 0.5 s.
            Assert.Equal(0f, text.color.a);
            Assert.Equal(new Vector2(250, 0), text.rectTransform.anchoredPosition);
            // After 0.6 s the delay has passed and alpha has reached 1 within two decimals.
            EngineHost.Run(0.6f, 0.1f);
            Assert.Equal(1f, text.color.a, 2);
            // After another 1.1 s, which is past the 1 s moveDuration, the text is cleared.
            EngineHost.Run(1.1f, 0.1f);
            Assert.Equal(string.Empty, text.text);

            // Once the view is hidden, two quick hits that would reach the target leave the text
            // empty.
            view.Hide();
            words.IncreaseValue(Vector3.zero);
            words.IncreaseValue(Vector3.zero);
            Assert.Equal(string.Empty, text.text);
        }

        [Fact]
        public void TheBackgroundWrapsItsColoursAndSteppsItsGradients()
        {
            var colors = new[] { Color.black, Color.white, new Color(1, 0, 0) };
            var gradients = new[] { Wire.Sprite("g0"), Wire.Sprite("g1") };
            var image = Wire.Image("Back", null);
            var gradient = Wire.Image("Gradient", null);
            var background = View<BackgroundView>("Background", "backgroundImage", new List<Image> { image },
                "gradientImage", new List<Image> { gradient }, "backgroundColors", colors, "backgroundGradients", gradients);

            // The level wraps over the three colours: 4 mod 3 = 1, so index 1 is used, which is
            // white, and the same colour is exposed through CurrentColor.
            Assert.Equal(1, background.ShowLevel(4));
            Assert.Equal(Color.white, image.color);
            Assert.Equal(Color.white, BackgroundView.CurrentColor);
            background.ShowSegment(0);
            Assert.Same(gradients[0], gradient.sprite);
            // Calling again with the same segment 7 moves back to the first gradient. The sprite
            // therefore depends on how many calls came before, not only on the argument.
            background.ShowSegment(7);
            Assert.Same(gradients[1], gradient.sprite);
            background.ShowSegment(7);
            Assert.Same(gradients[0], gradient.sprite);
        }

        [Fact]
        public void LevelProgressShowsTheLevelTheSegmentsAndTheBallsLeft()
        {
            var root = Wire.Go("Progress", null, typeof(RectTransform));
            // Each progress point sits inside its own slot, and the slots are what the view hides
            // when the level has fewer segments.
            var points = Enumerable.Range(0, 4).Select(i => Wire.Image("Point", Wire.Go("Slot" + i, root.transform, typeof(RectTransform)).transform)).ToArray();
            var balls = Enumerable.Range(0, 3).Select(i => Wire.Image("Ball", root.transform)).ToArray();
            var view = root.Add<LevelProgressView>("progressPoints", points, "currentLevelText", Wire.Text("Current", root.transform),
                "nextLevelText", Wire.Text("Next", root.transform), "hitGoals", Wire.Text("Hits", root.transform), "balls", balls);
            root.SetActive(true);

            // Built from 9 and 3, the view shows 09 and 10 as two-digit levels and hides the
            // fourth slot.
            var data = new LevelProgressView.LevelProgressViewData(9, 3) { BallsLeft = 3 };
            view.Show(data);
            Assert.Equal("09", root.transform.Find("Current").GetComponent<Text>().text);
            Assert.Equal("10", root.transform.Find("Next").GetComponent<Text>().text);
            Assert.False(points[3].transform.parent.gameObject.activeSelf);

            // These changes are made to the data after Show. The assertions run only after a
            // frame, so the view picks them up while frames run.
            data.CurrentProgress = 2;
            data.BallsLeft = 1;
            data.HitGoals = 4;
            EngineHost.Frame(0.1f);
            // With CurrentProgress 2 the first two points are active, and with BallsLeft 1 only
            // the first ball image is enabled.
            Assert.Equal(new[] { true, true, false }, points.Take(3).Select(p => p.gameObject.activeSelf));
            Assert.Equal(new[] { true, false, false }, balls.Select(b => b.enabled));
            Assert.Equal("4", root.transform.Find("Hits").GetComponent<Text>().text);
        }

        /// <summary>
        /// The model starts at 10 health, and TakeDamage subtracts and raises HealthChanged. Both
        /// events start with empty handlers, so raising them with no subscriber does not throw,
        /// while Revive does nothing and Destroyed is never raised here.
        /// </summary>
        private sealed class HealthModel : IDestroyableModel
        {
            public event Action HealthChanged = () => { };
            public event Action Destroyed = () => { };
            public bool Enemy => false;
            public float Health => health;
            private float health = 10f;
            public void TakeDamage(float damage)
            {
                health -= damage;
                HealthChanged();
            }
            public void Revive() { }
        }

        [Fact]
        public void CountersFollowTheirModelsUntilHidden()
        {
            var healthText = Wire.Text("Health", null);
            var healthView = View<HealthView>("HealthView", "healthText", healthText);
            var model = new HealthModel();
            healthView.Show(model);
            Assert.Equal("10", healthText.text);
            model.TakeDamage(4);
            Assert.Equal("6", healthText.text);
            // After Hide, further damage leaves the text at 6, because the view no longer follows
            // the model.
            healthView.Hide();
            model.TakeDamage(1);
            Assert.Equal("6", healthText.text);

            var deathText = Wire.Text("Deaths", null);
            var deathView = View<DeathCounterView>("DeathView", "deathAmount", deathText);
            var deaths = new DeathCounterView.DeathCounterViewData();
            deathView.Show(deaths);
            deaths.Increase(2);
            Assert.Equal("2", deathText.text);

            var code = Wire.Text("Code", null);
            var amount = Wire.Text("Amount", null);
            var animation = Wire.Go("Pop").AddComponent<DG.Tweening.DOTweenAnimation>();
            var currencyView = View<CurrencyView>("CurrencyView", "currencyCode", code, "currencyAmount", amount,
                "animations", new[] { animation });
            var currency = new HardCurrency(1500);
            currencyView.Show(currency);
            Assert.Equal("HC", code.text);
            // Amounts are shortened with a K suffix: 1500 shows as 1.5K, and after adding 500 it
            // shows as 2K.
            Assert.Equal("1.5K", amount.text);
            currency.Increase(500);
            Assert.Equal("2K", amount.text);
            currencyView.PlayAnimations();
            Assert.True(animation.IsPlaying);
            currencyView.Hide();
            currency.Increase(1);
            Assert.Equal("2K", amount.text);
        }

        [Fact]
        public void TheCachedToggleKeepsItsStateAndTheUrlButtonOpensItsAddress()
        {
            var toggleObject = Wire.Go("Toggle");
            var toggle = toggleObject.AddComponent<Toggle>();
            var on = Wire.Go("On", toggleObject.transform);
            var off = Wire.Go("Off", toggleObject.transform);
            // The state is stored in PlayerPrefs under the "vibration" key. With no stored value
            // the toggle comes up on, and the off icon is hidden.
            var cached = toggleObject.Add<CachedStateToggle>("key", "vibration", "toggle", toggle, "activeIcon", on, "inactiveIcon", off);
            toggleObject.SetActive(true);
            Assert.True(toggle.isOn);
            Assert.False(off.activeSelf);

            toggle.isOn = false;
            // OnStateChanged is called by hand here, and it writes 0 for the off state and shows
            // the off icon.
            cached.OnStateChanged();
            Assert.Equal(0, PlayerPrefs.GetInt("vibration", 1));
            Assert.True(off.activeSelf);
            toggleObject.SetActive(false);
            toggle.isOn = true;
            // Reactivating the object restores the stored off state over the isOn value that was
            // set while it was inactive.
            toggleObject.SetActive(true);
            Assert.False(toggle.isOn);

            // A button with no url opens nothing, so the list of opened addresses stays empty.
            View<UrlOpenButton>("Empty").Open();
            Assert.Empty(EngineHost.OpenedUrls);
            View<UrlOpenButton>("Link", "url", "https://example.org/policy").Open();
            Assert.Equal(new[] { "https://example.org/policy" }, EngineHost.OpenedUrls);
        }
    }
}
