/*
 * Handles the Escape key (the back button) across scenes, because the object survives scene loads.
 * On a press it calls the static OnBackButtonClicked if it is set, and otherwise opens an exit
 * dialog named after the product.
 */
using System;

using UniRx;

using UnityEngine;

namespace ColorSpin.UI
{
    public sealed class NativeWindowView : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        PopupView nativePopup;
        int clicksCounter = 0;
        float timer = 0;
        const float COOLDOWM = 1f;
        static Action defaultAction;
        #endregion

        #region Properties
        public static Action OnBackButtonClicked { get; set; }
        #endregion

        #region Methods

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // The dialog opens one unscaled frame later on the main thread, rather than inside
            // Update.
            defaultAction = () => {
                Scheduler.Schedule(Scheduler.MainThreadIgnoreTimeScale, Scheduler.MainThreadIgnoreTimeScale.Now.AddSeconds(Time.unscaledDeltaTime), _ => {
                    nativePopup.OnDialogPopUp(UnityEngine.Application.productName, $"Exit {UnityEngine.Application.productName}?");
                });
            };
        }

        private void Update()
        {
            if (timer > 0) {
                // After a press, further presses are ignored for one second. The cooldown counts
                // in unscaled time, so it still runs down while the game is paused.
                timer -= Time.unscaledDeltaTime;
                return;
            }
            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (OnBackButtonClicked != null) {
                    OnBackButtonClicked();
                } else {
                    defaultAction();
                }
                timer = COOLDOWM;
            }

        }
        #endregion
    }
}
