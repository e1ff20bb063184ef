/*
 * Declares the purchase contracts: a result enum, the callbacks that report it, interfaces for
 * store purchases, in-game exchanges, sales and the device store, and the data models those
 * purchases take. The interfaces only fix what an implementation must expose. NativeInAppSystem
 * implements INativeInAppSystem, setting lastPurchaseResult to IN_PROCESS when a purchase starts
 * and to one of the other values when it ends.
 */
using System;
using System.Collections.Generic;
using zaltanix.coreserver.calls.inapp;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Core.Game.Base.Model.Sales;
using UnityEngine;

namespace zaltanix.inapp
{
    public enum PURCHASE_RESULT
    {
        IN_PROCESS,
        SUCCESS,
        ERROR,
        CANCEL
    }

    /// <summary>
    /// Receives only the outcome; the two delegates below receive the server call object instead.
    /// </summary>
    public delegate void OnPurchase(PURCHASE_RESULT result);

    public delegate void OnPurchaseEnds(CallInApp call);

    public delegate void OnInGamePurchaseEnds(CallInGame call);

    public interface IInAppSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }
        InAppStaticModel InApp { get; }
        /// <summary>
        /// The two overloads differ only in callback type, so an untyped one-parameter lambda can
        /// fit both and be rejected as ambiguous; naming the delegate type picks one.
        /// </summary>
        void Purchase(InAppStaticModel inApp, string context, OnPurchase purchaseFinishedAction);
        void Purchase(InAppStaticModel inApp, string context, OnPurchaseEnds onPurchaseEnds);
    }

    public interface IInGameSystem
    {
        PURCHASE_RESULT LastPurchaseResult { get; }
        InGameStaticModel InGame { get; }
        void Purchase(InGameStaticModel inGame, string context, OnPurchase purchaseFinishedAction);
        void Purchase(InGameStaticModel inGame, string context, OnInGamePurchaseEnds onPurchaseEnds);
    }

    public interface ISalesSystem
    {
        SalesSystem.EError LastOperationError { get; }
        int LastServerErrorCode { get; }
        SaleDynamicModel FindFistAvailableSale();
        void Purchase(string id, Action<CallPurchaseSale> onSuccess, Action onFailure);
        void Refresh(Action onSuccess, Action onFailure);
        void RefreshWarehouses();
    }

    /// <summary>
    /// The device's store: its products by sku, and one purchase at a time.
    /// </summary>
    public interface INativeInAppSystem
    {
        bool areNativeInAppsLoaded { get; }
        Dictionary<string, NativeInApp> nativeInApps { get; }
        PURCHASE_RESULT lastPurchaseResult { get; }
        string receipt { get; }
        string signature { get; }
        bool isTestAccount { get; }
        void Purchase(string sku, OnPurchase callback);
    }

    /// <summary>
    /// An in-app product of the game data: the resources it gives.
    /// </summary>
    public class InAppStaticModel
    {
        public string id;
        public string sku;
        public string code;
        /// <summary>
        /// Empty arrays by default, so a model with no resources reports a count of 0 instead of
        /// failing on null.
        /// </summary>
        public string[] resources = new string[0];
        public int[] amounts = new int[0];

        public int GetResourcesCount()
        {
            return resources.Length;
        }

        public string GetResourceType(int index)
        {
            return resources[index];
        }

        /// <summary>
        /// Reads amounts at the index used for resources, so amounts must be at least
        /// GetResourcesCount() long. An index past the end of either array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetResourceAmount(int index)
        {
            return amounts[index];
        }
    }

    /// <summary>
    /// An exchange of one resource for another.
    /// </summary>
    public class InGameStaticModel
    {
        public string id;
        public int amount;
        public string resource;
        public int amount_result;
        public string result_resource;
    }

    /// <summary>
    /// Lets the settings be created as an asset from the editor's Create menu.
    /// </summary>
    [CreateAssetMenu(fileName = "AnalyticsSettings", menuName = "Zaltanix/Analytics Settings")]
    public class AnalyticsSettings : ScriptableObject
    {
        public bool areTestPurchaseAnalyticsEnabled;
    }
}
