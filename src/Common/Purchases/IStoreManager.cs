/*
 * Store service kept in the container. Init prepares it, and Initialized and IsInitialized report
 * when it is ready. Items can then be listed, checked for purchase and unlocked.
 */
using System;
using System.Collections.Generic;
using Container;

namespace Common.Purchases
{
    public interface IStoreManager : IContainerItem, IDisposable
    {
        event Action Initialized;

        void Init();

        bool IsInitialized { get; }

        bool CheckPurchased(string storeItemId);

        IEnumerable<IStoreItem> GetContent();

        /// <summary>
        /// The unlock outcome is reported through the onSuccess or onError callback.
        /// </summary>
        void TryUnlock(string storeItemId, Action<string, string> onSuccess, Action<string> onError);

        void TryUnlock(IStoreItem storeItem, Economics.ICurrency currency, Action<string, string> onSuccess, Action<string> onError);
    }
}
