/*
 * Drives the back key through the running game, starting each test at the main menu and checking
 * in Dispose that no exceptions were raised. Back presses Escape and waits 0.2 seconds for the
 * response.
 */
using System;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public sealed class BackKeyTests : IDisposable
    {
        public BackKeyTests()
        {
            TestGame.Fresh();
            TestGame.StartToMenu();
        }

        public void Dispose()
        {
            TestGame.AssertNoExceptions();
        }

        private static void Back()
        {
            EngineHost.PressKey(KeyCode.Escape);
            Game.Wait(0.2f);
        }

        [Fact]
        public void WithoutAScreenHandlerTheBackKeyOpensTheExitDialogAndYesQuits()
        {
            Back();
            Assert.Equal("Exit Game?", Game.Find("Message").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Game.Click("NoButton"));
            Assert.Null(Game.Find("ExitPopup"));
            Assert.False(EngineHost.QuitRequested);

            // A second press right after closing the dialog opens nothing; after waiting one more
            // second, a press opens it again.
            Back();
            Assert.Null(Game.Find("ExitPopup"));
            Game.Wait(1f);
            Back();
            Assert.True(Game.Click("YesButton"));
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void TheLoseScreenTakesTheBackKeyBackToTheMenu()
        {
            TestGame.Manager.PlayerAccount.SetCurrentLevel(2);
            TestGame.PlayLevel();
            for (int i = 0; i < 3; i++)
            {
                Game.Tap();
                Game.Edge();
            }
            Assert.True(TestGame.RunUntil(() => Game.Click("NoThanksButton"), 3f));
            Assert.True(TestGame.RunUntil(() => Game.Find("LevelFailedView") != null, 3f));

            // On the LevelFailedView the back key opens no exit dialog and instead returns to the
            // MainMenu scene within 2 seconds.
            Back();
            Assert.Null(Game.Find("ExitPopup"));
            Assert.True(TestGame.RunUntil(() => Game.SceneName == "MainMenu", 2f));
        }
    }
}
