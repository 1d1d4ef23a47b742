/*
 * Shows a no-ads purchase button only while the store is ready and the product is not yet owned.
 * OnEnable either sets visibility straight away or, if the store is still initialising, hides the
 * button and polls IsInitialized until it can decide. A click starts the purchase. On success, ads
 * are switched off, hidden and removed from the container, the purchase is tracked, and the button
 * hides itself.
 */
using System;

using Container;
using Common.Purchases;

using UniRx;

using UnityEngine;
using UnityEngine.UI;
using ColorSpin.Advertisement;
using Common.Effects;
using SpilGames.Unity.Base.Implementations.Tracking;

namespace ColorSpin.UI
{
    public sealed class NoAdsButton : MonoBehaviour
    {
        public const string PURCHASE_ID = "com.sylenix.colorspinhit.noads";

        [System.Diagnostics.CodeAnalysis.SuppressMessage("CSharp.Analyzers", "CA1001", Justification = "Unneedeed.")]
        private IDisposable disposable;

        private void Awake()
        {
            Button thisButton = GetComponent<Button>();
            if (thisButton != null) {
                thisButton.onClick.AddListener(OnButtonClicked);
            }
        }

        private void OnDestroy()
        {
            if (disposable != null) {
                disposable.Dispose();
            }
        }

        private void OnEnable()
        {
            if (!ContainerManager.Contains<IStoreManager>()) {
                return;
            }

            // While the store initialises, the button is hidden. The poll fires at once and again
            // on each change of IsInitialized. It shows the button only when the store is ready
            // and the product is unowned.
            if (!ContainerManager.Get<IStoreManager>().IsInitialized) {
                // Drops any poll left from an earlier enable before starting a new one.
                if (disposable != null) {
                    disposable.Dispose();
                }
                disposable = ContainerManager.Get<IStoreManager>().ObserveEveryValueChanged(m => m.IsInitialized).Subscribe(initialize => {
                    gameObject.SetActive(initialize && !ContainerManager.Get<IStoreManager>().CheckPurchased(PURCHASE_ID));
                });
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(!ContainerManager.Get<IStoreManager>().CheckPurchased(PURCHASE_ID));
        }

        public void OnButtonClicked()
        {
            if (!ContainerManager.Contains<IStoreManager>()) {
                return;
            }

            var storeManager = ContainerManager.Get<IStoreManager>();
            storeManager.TryUnlock(PURCHASE_ID, OnPurchased, OnError);
        }

        private void OnPurchased(string skuId, string transactionId)
        {
            if (ContainerManager.Contains<AdvertisementManager>()) {
                ContainerManager.Get<AdvertisementManager>().IsAvailable = false;
                ContainerManager.Get<AdvertisementManager>().HideAll();
                // Once the manager is removed, the Contains<AdvertisementManager>() checks in
                // these views fail, so their ad code is skipped.
                ContainerManager.Remove<AdvertisementManager>();
            }
            SpilTracking.IAPPurchased(skuId, transactionId).Track();
            gameObject.SetActive(!ContainerManager.Get<IStoreManager>().CheckPurchased(PURCHASE_ID));
        }

        private void OnError(string reason)
        {

        }
    }
}
