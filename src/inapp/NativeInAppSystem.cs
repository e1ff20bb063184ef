/*
 * Initialize registers each in-app's sku and starts the store, and OnInitialized keeps the
 * controller and fills nativeInApps by product id. Purchase then starts one store purchase, whose
 * outcome comes back through ProcessPurchase or OnPurchaseFailed. Both go through Finish, which
 * sets lastPurchaseResult and calls the callback held from Purchase. Only one callback is held, so
 * a second Purchase before the first ends replaces it.
 */
using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace zaltanix.inapp
{
    /// <summary>
    /// The device's store through the engine's purchasing API: on initializing it asks for the
    /// products of the game data's in-apps and keeps the store data of those it gets.
    /// </summary>
    public class NativeInAppSystem : INativeInAppSystem, IStoreListener, IInitializable
    {
        [Inject] private IGameStaticModel _gameData = null;

        private IStoreController _store;
        private OnPurchase _callback;

        public bool areNativeInAppsLoaded { get; private set; }
        public Dictionary<string, NativeInApp> nativeInApps { get; private set; } = new Dictionary<string, NativeInApp>();
        public PURCHASE_RESULT lastPurchaseResult { get; private set; } = PURCHASE_RESULT.SUCCESS;
        public string receipt { get; private set; } = "";
        public string signature { get; private set; } = "";
        public bool isTestAccount { get; private set; }

        public void Initialize()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (InAppStaticModel inApp in _gameData.GetInApps())
            {
                // Every sku is registered as a consumable, so the store allows buying the same
                // product again.
                builder.AddProduct(inApp.sku, ProductType.Consumable);
            }

            // Initialization ends later, in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public void Purchase(string sku, OnPurchase callback)
        {
            // areNativeInAppsLoaded turns true only in OnInitialized. Before that, or after a
            // failed initialization, the callback gets ERROR at once.
            if (!areNativeInAppsLoaded)
            {
                lastPurchaseResult = PURCHASE_RESULT.ERROR;
                callback(lastPurchaseResult);
                return;
            }

            _callback = callback;
            lastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;
            _store.InitiatePurchase(sku);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _store = controller;
            foreach (Product product in controller.products.all)
            {
                ProductMetadata data = product.metadata;
                // Keeps the characters that are not digits, dots, commas or whitespace: "$4.99"
                // gives "$" and "1,99 €" gives "€".
                string symbol = new string(data.localizedPriceString.Where(c => !char.IsDigit(c) && c != '.' && c != ',' && !char.IsWhiteSpace(c)).ToArray());
                nativeInApps[product.definition.id] = new NativeInApp(product.definition.id, data.localizedTitle, data.localizedDescription,
                    data.localizedPriceString, symbol, data.isoCurrencyCode, (float)data.localizedPrice);
            }

            areNativeInAppsLoaded = true;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("#InApp# The store could not be initialized: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchase)
        {
            // Returning Complete tells the store the purchase is processed, so it is not delivered
            // again.
            receipt = purchase.purchasedProduct.receipt;
            Finish(PURCHASE_RESULT.SUCCESS);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Finish(reason == PurchaseFailureReason.UserCancelled ? PURCHASE_RESULT.CANCEL : PURCHASE_RESULT.ERROR);
        }

        private void Finish(PURCHASE_RESULT result)
        {
            lastPurchaseResult = result;
            // Clearing the field before the call means a later store event finds no callback,
            // while a callback that starts a new purchase keeps its own.
            OnPurchase callback = _callback;
            _callback = null;
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
