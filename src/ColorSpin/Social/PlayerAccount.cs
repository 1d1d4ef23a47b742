/*
 * Holds one player's saved progress as a Unity-serializable object: id, name, currency, story
 * level, endless level, failed-level count and the completed tutorial steps. Progress changes only
 * through the increase, decrease and set methods. Tutorial steps are stored as enum names in a
 * string array that grows by copying and never holds the same name twice. Clear returns progress
 * to a new-game state but keeps PlayerId and PlayerName.
 */
using System;
using System.Linq;
using UnityEngine;
using Common.Tutorial;

namespace ColorSpin.Social
{
    [Serializable]
    public sealed class PlayerAccount
    {
        /// <summary>
        /// A new account starts on level 1, which is the same value Clear restores.
        /// </summary>
        [SerializeField]
        private uint currentLevel = 1;
        /// <summary>
        /// Counted up only by IncreaseFailedLevels and zeroed by Clear; no method sets it from an
        /// outside value.
        /// </summary>
        private uint failedLevelsCount;
        [SerializeField]
        private uint currentEndlessLevel;


        /// <summary>
        /// Holds TutorialSteps values by their ToString names. It stays null until the first step
        /// is recorded and becomes null again after Clear.
        /// </summary>
        [SerializeField]
        private string[] completedTutorialSteps;


        public PlayerAccount() { }



        public PlayerAccount(string playerId, string playerName, int currency, uint currentLevel, uint currentEndlessLevel)
        {
            this.PlayerId = playerId;
            this.PlayerName = playerName;
            this.Currency = currency;
            this.currentLevel = currentLevel;
            this.currentEndlessLevel = currentEndlessLevel;
        }


        public string PlayerId { get; private set; }

        public string PlayerName { get; private set; }

        public int Currency { get; private set; }

        public uint FailedLevelsCount { get { return failedLevelsCount; } }
        public uint CurrentLevel { get { return currentLevel; } }

        public uint CurrentEndlessLevel { get { return currentEndlessLevel; } }


        public void IncreaseCurrency(int toIncrease)
        {
            this.Currency += toIncrease;
        }

        public void DecreaseCurrency(int toDecrease)
        {
            this.Currency -= toDecrease;
        }

        public void IncreaseLevel()
        {
            this.currentLevel++;
        }

        public void IncreaseEndlessLevel()
        {
            this.currentEndlessLevel++;
        }

        public void IncreaseFailedLevels()
        {
            this.failedLevelsCount++;
        }

        public void SetPlayerId(string playerId)
        {
            this.PlayerId = playerId;
        }

        public void SetCurrentLevel(uint level)
        {
            this.currentLevel = level;
        }

        public void SetCurrentEndlessLevel(uint endlessLevel)
        {
            this.currentEndlessLevel = endlessLevel;
        }


        #region Tutorial

        /// <summary>
        /// Records a step once. A null array becomes a one-element array. A name already present
        /// returns early. Otherwise the name is appended by copying into a list and back into a new
        /// array, so recording the same step twice still leaves a single entry.
        /// </summary>
        public void IncreaseTutorialStep(TutorialSteps tutorialStep)
        {
            if (this.completedTutorialSteps == null)
            {
                this.completedTutorialSteps = new string[] { tutorialStep.ToString() };
            }
            else
            {
                if (this.completedTutorialSteps.Any(s => s == tutorialStep.ToString()))
                {
                    return;
                }

                var completedList = this.completedTutorialSteps.ToList();
                completedList.Add(tutorialStep.ToString());
                this.completedTutorialSteps = completedList.ToArray();
            }
                
        }


        /// <summary>
        /// Matches by enum name and returns false while no step has been recorded yet.
        /// </summary>
        public bool IsTutorialStepCompleted(TutorialSteps tutorialStep)
        {
            if (this.completedTutorialSteps != null && this.completedTutorialSteps.Contains(tutorialStep.ToString()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Resets currency and failures to 0, both levels to 1 and tutorial steps to none; the id
        /// and name are not touched.
        /// </summary>
        public void Clear()
        {
            this.failedLevelsCount = 0;
            this.Currency = 0;
            this.currentLevel = 1;
            this.currentEndlessLevel = 1;
            this.completedTutorialSteps = null;
        }
    }
}
