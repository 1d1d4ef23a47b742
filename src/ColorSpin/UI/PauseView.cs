/*
 * Pauses the game when the application loses focus, and runs a resume countdown when focus
 * returns. Losing focus freezes time, marks gameplay as not ready and raises PauseStateChanged
 * with true. Regaining focus resets the countdown texts to zero scale and replays the tween.
 * OnAnimationComplete then restores time, marks gameplay ready and raises the event with false.
 */
using System;
using System.Collections.Generic;
using Common.Effects;
using DG.Tweening;
using UniRx;

using UnityEngine;
using UnityEngine.UI;

namespace ColorSpin.UI
{
    public sealed class PauseView : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private GameObject objectsToHide;

        [SerializeField]
        private DOTweenAnimation tweenAnimation;

        [SerializeField]
        private List<Text> textSequence;

        [SerializeField]
        private float unpauseTime;

        private bool isPaused = false;
        private float soundsVolume = 0;
        /// <summary>
        /// It starts with an empty handler, so the event can be raised with no subscribers.
        /// </summary>
        private Action<bool> pauseStateChanged = a => { };
        private UniRx.CompositeDisposable disposables =  new UniRx.CompositeDisposable();
        #endregion

        #region Events
        public event Action<bool> PauseStateChanged
        {
            add { pauseStateChanged += value; }
            remove { pauseStateChanged -= value; }
        }

        #endregion
        #region Methods

        private void OnDestroy()
        {
            disposables.Dispose();
            disposables.Clear();
        }

        public void OnApplicationFocus(bool hasFocus)
        {
            isPaused = !hasFocus;
            disposables.Dispose();
            disposables.Clear();
            textSequence.ForEach((t) => {
                t.gameObject.SetActive(true);
                t.transform.localScale = Vector3.zero;
            });
            // Hidden first in both cases; only regaining focus shows it again for the countdown.
            objectsToHide.SetActive(false);
            if (!isPaused) {
                objectsToHide.SetActive(true);
                tweenAnimation.DORestart(false);
            } else {
                tweenAnimation.DOPause();
                Time.timeScale = 0f;
                Gameplay.isReady = false;
                pauseStateChanged(true);
            }
        }

        public void OnAnimationComplete()
        {
            objectsToHide.SetActive(false);
            Time.timeScale = 1f;
            Gameplay.isReady = true;
            pauseStateChanged(false);
        }
        #endregion
    }
}
