/*
 * Wraps Unity IAP as the game's store manager: Init registers one non-consumable product and
 * starts asynchronous store initialization, with this object as the listener. When the store calls
 * back OnInitialized, the controller is stored, which is what IsInitialized and CheckPurchased
 * test, and then the Initialized event fires. TryUnlock records a pair of callbacks and starts a
 * purchase. The store later answers through ProcessPurchase or OnPurchaseFailed, each of which
 * invokes its matching callback and clears it. Only one pending purchase's callbacks are held at a
 * time, so a second TryUnlock replaces those of the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytic;
using Common.Economics;
using Container;
using Common.Purchases.StoreContent;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Common.Purchases
{
	public sealed class UnityPurchases : IStoreManager, IStoreListener, IContainerItem
	{
		private System.Action<string, string>           onSuccess;
		private System.Action<string>                   onError;
		private IStoreContent                           currentCategory;
		private IStoreController                        controller;
		private const string STORE_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		

		/// <summary>
		/// Starts with an empty handler so it can be raised without a null check.
		/// </summary>
		public event System.Action Initialized = () => { };

		public bool IsInitialized
		{
			get { return controller != null; }
		}

		public void Init()
		{
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);

			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(STORE_PUBLIC_KEY);

			builder.AddProduct("com.sylenix.colorspinhit.noads",ProductType.NonConsumable);

			builder.useCatalogProvider = true;
			UnityPurchasing.Initialize(this, builder);
		}

		public bool CheckPurchased(string storeItemId)
		{
			// Until the store has initialized there is no controller, so every product reads as
			// not purchased.
			if (controller == null)
			{
				return false;
			}

			var product = controller.products.WithID(storeItemId);
			// A product counts as owned only when it has a receipt, and an unknown id gives null
			// and so false.
			return product != null && product.hasReceipt;
		}

		public IEnumerable<IStoreItem> GetContent()
        {
            return currentCategory.Load();
        }

		public void TryUnlock(string storeItemId, System.Action<string, string> onSuccess, System.Action<string> onError)
		{
			// These fields are shared state, read later by ProcessPurchase and OnPurchaseFailed
			// when the store answers.
			this.onSuccess = onSuccess;
			this.onError = onError;
			if (controller != null)
			{
				controller.InitiatePurchase(storeItemId);
			}
		}

		public void TryUnlock(IStoreItem storeItem, ICurrency currency, System.Action<string, string> onSuccess, System.Action<string> onError)
		{
			// The currency argument is not used, so the purchase goes through the store by item id
			// alone.
			this.TryUnlock(storeItem.ItemInfo.ItemId, onSuccess, onError);
		}
		
		#region IStoreListener interface
		
		void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
		{
			// Only three failure reasons are logged, and any other reason passes without output.
			switch (error)
			{
				case InitializationFailureReason.AppNotKnown:
					Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
					break;
				case InitializationFailureReason.PurchasingUnavailable:
					Debug.Log("Billing disabled!");
					break;
				case InitializationFailureReason.NoProductsAvailable:
					Debug.Log("No products available for purchase!");
					break;
			}
		}

		void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;

			// Listeners are told about initialization before purchased products are reported.
			this.Initialized();
			// On every initialization, each product that has a receipt is reported to analytics
			// with its transaction id and payout data.
			var purchasedProducts = controller.products.all.Where(p => p.hasReceipt).ToList();
			purchasedProducts.ForEach(p => { AnalyticsSender.LogPurchaseEvet(p.definition.id, p.transactionID, p.definition.payout.data); });
		}

		void IStoreListener.OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			UnityEngine.Debug.Log("Purchase failed: " + i.definition.id);
            if (onError != null)
            {
                onError(p.ToString());
            }
            // Cleared so that a later failure does not call this caller's handler again.
            onError = null;
        }

		PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
		{
			Debug.Log("Process purchase: " + e.purchasedProduct.definition.id);
            if (onSuccess != null)
            {
                onSuccess(e.purchasedProduct.definition.id, e.purchasedProduct.transactionID);
            }
            onSuccess = null;            
			// Complete tells the store that this purchase is finished and needs no further
			// processing callback.
			return PurchaseProcessingResult.Complete;
		}
		
		#endregion

		#region IContainerItemInterface

		Type IContainerItem.ItemType
		{
			// Registered in the container under IStoreManager rather than under its concrete type.
			get { return typeof (IStoreManager); }
		}

		void IDisposable.Dispose()
		{
		}

		#endregion

	}
}
