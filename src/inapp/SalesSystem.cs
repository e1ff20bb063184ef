/*
 * Buys time-limited sales for real money and keeps the local sale list in step with the server.
 * Purchase chains three steps through callbacks: the native store purchase, CallPurchaseSale with
 * receipt and price data, and a CallTestTid check of the returned transaction id. The first step
 * that fails sets LastOperationError, sends a failure analytic and calls onFailure; only a full
 * pass calls onSuccess. When the server reports no sales, Refresh and a successful server purchase
 * both remove every local sale. Both then rebuild the sales warehouse from the dynamic model.
 */
using zaltanix.coreserver.calls;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Game.Funnel;

namespace zaltanix.inapp
{
    public class SalesSystem : ISalesSystem, Zenject.IInitializable
    {
        /// <summary>
        /// Says which step of Purchase failed. NATIVE_CANCELED means the player closed the store,
        /// and NATIVE_ERROR covers every other native failure, including a sale with no in-app.
        /// </summary>
        public enum EError
        {
            NONE = 0,
            INVALID_TOKEN = 1,
            NATIVE_CANCELED = 2,
            NATIVE_ERROR = 3,
            SERVER_ERROR = 4
        }

        public SalesSystem.EError LastOperationError { get; private set; }
        /// <summary>
        /// Holds the error code of the latest failed server reply. Refresh also stores it on
        /// success.
        /// </summary>
        public int LastServerErrorCode { get; private set; }

        [Inject] protected CallTestTid.Factory _testInAppFactory = null;
        [Inject] protected CallRefreshSales.Factory _refreshFactory = null;
        [Inject] protected SaleFactory _saleFactory = null;
        [Inject] protected IWarehouse<ISale> _salesWarehouse = null;
        [Inject(Id = "localplayer")] protected IGameDynamicModel _gameDynamicModel = null;
        [Inject] protected IGameStaticModel _gameStaticModel = null;
        [Inject] protected IAnalyticsProvider _analyticsProvider = null;
        [Inject] protected AnalyticsSettings _analyticsSettings = null;
        [Inject] protected RestartManager _restartManager = null;
        [Inject] protected INativeInAppSystem _nativeInAppSystem = null;
        [Inject(Id = "localplayer")] protected UserModel _userModel = null;
        [Inject] protected FunnelSystem _funnelSystem = null;
        [Inject] protected ServerTimeController _timeController = null;
        [Inject] protected CallFactory _callFactory = null;

        /// <summary>
        /// Returns the first sale, in model order, whose window contains the server time; both ends
        /// are inclusive. With start_time 100 and end_time 200, the sale is returned at 200 but not
        /// at 201. Returns null if no sale matches.
        /// </summary>
        public SaleDynamicModel FindFistAvailableSale()
        {
            int timestamp = _timeController.GetServerTimestamp();

            foreach (string saleId in _gameDynamicModel.Sales)
            {
                SaleDynamicModel sale = _gameDynamicModel.GetSale(saleId);
                bool hasStarted = timestamp >= sale.start_time;
                bool hasFinished = timestamp > sale.end_time;

                if (hasStarted && !hasFinished)
                {
                    return sale;
                }
            }

            return null;
        }

        public void Purchase(string id, Action<CallPurchaseSale> onSuccess, Action onFailure)
        {
            ISale sale = _salesWarehouse.Find(id);
            // An unknown id fails at once, and LastOperationError keeps its previous value.
            if (sale == null)
            {
                onFailure();
                return;
            }

            // Reset only after the sale is found, so a later failure starts from a clean state.
            LastOperationError = EError.NONE;
            LastServerErrorCode = 0;

            PurchaseInAppInDevice(sale.InApp,
            () =>
            {
                PurchaseSaleInServer(sale, (purchase) =>
                {
                    CheckInAppPurchaseValidity(purchase.tid,
                    () => // SUCESS
                    {
                        LastOperationError = EError.NONE;

                        SendPurchaseAnalytic(sale);

                        onSuccess(purchase);
                    },
                    () => // FAILURE
                    {
                        // The server accepted the purchase, but the transaction id check failed.
                        LastOperationError = EError.INVALID_TOKEN;
                        SendPurchaseFailedAnalytic(sale, LastOperationError);
                        onFailure();
                    });
                }, () =>
                {
                    LastOperationError = EError.SERVER_ERROR;
                    SendPurchaseFailedAnalytic(sale, LastOperationError);
                    onFailure();
                });
            },
            (bool canceled) => // NATIVE PURCHASE ERROR
            {
                // Distinguishes a player cancel from a store error for the failure analytic.
                LastOperationError = canceled ? EError.NATIVE_CANCELED : EError.NATIVE_ERROR;
                SendPurchaseFailedAnalytic(sale, LastOperationError);
                onFailure();
            });
        }

        public void Refresh(Action onSuccess, Action onFailure)
        {
            _refreshFactory.Create().Call((CallBase reply) =>
            {
                LastServerErrorCode = reply.errorCode;
                CallRefreshSales call = reply as CallRefreshSales;
                // When the server reports no sales, every local sale is removed. The ids are
                // copied first so RemoveSale does not change the collection being enumerated.
                if (call.noSales)
                {
                    List<string> toBeRemoveds = new List<string>();
                    foreach (string sale in _gameDynamicModel.Sales)
                    {
                        toBeRemoveds.Add(sale);
                    }

                    for (int i = 0; i < toBeRemoveds.Count; i++)
                    {
                        _gameDynamicModel.RemoveSale(toBeRemoveds[i]);
                    }
                }

                // The warehouse is rebuilt on every successful refresh, not only when sales were
                // removed.
                RefreshWarehouses();

                onSuccess();
            },
            (CallBase reply) =>
            {
                LastServerErrorCode = reply.errorCode;
                onFailure();
            });
        }

        protected void PurchaseInAppInDevice(InAppStaticModel inApp, Action onSuccess, Action<bool> onFailure)
        {
            // A sale without an in-app counts as a native error (canceled = false).
            if (inApp == null)
            {
                onFailure(false);
                return;
            }

            // Kept off only while the native purchase runs; the native callback turns it back on
            // before any result is handled.
            _restartManager.isInactivityCheckDisabled = true;

            _nativeInAppSystem.Purchase(inApp.sku, (result) =>
            {
                _restartManager.isInactivityCheckDisabled = false;

                if (result != PURCHASE_RESULT.SUCCESS)
                {
                    onFailure(result == PURCHASE_RESULT.CANCEL);
                    return;
                }

                onSuccess();
            });
        }

        protected void PurchaseSaleInServer(ISale sale, Action<CallPurchaseSale> onSuccess, Action onFailure)
        {
            // A null sale fails without contacting the server.
            if (sale == null)
            {
                onFailure();
                return;
            }

            CallPurchaseSale call = _callFactory.Create<CallPurchaseSale>();
            call.saleId = sale.Id;
            call.inApp = sale.InAppId;
            call.inApp = sale.InApp.id;
            call.receipt = _nativeInAppSystem.receipt;

            // The native entry for the sale's sku supplies the price, the price string and the
            // currency sent with the receipt.
            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[sale.InApp.sku];
            call.Idfa = InAppSystem.GetIDFA();
            call.Quantity = nativeInApp.priceValue.ToString();
            call.QuantityStrign = nativeInApp.price;
            call.CurrencyCode = nativeInApp.currencyCode;
            call.PackName = sale.InApp.id;


            // The signature is sent only when non-empty; otherwise key keeps whatever the created
            // call holds.
            if (!string.IsNullOrEmpty(_nativeInAppSystem.signature))
            {
                call.key = _nativeInAppSystem.signature;
            }

            call.Call((CallBase reply) =>
            {
                CallPurchaseSale purchase = reply as CallPurchaseSale;
                // Same clearing as in Refresh: a purchase reply reporting no sales removes every
                // local sale before the warehouse is rebuilt.
                if (purchase.noSales)
                {
                    List<string> toBeRemoveds = new List<string>();
                    foreach (string saleId in _gameDynamicModel.Sales)
                    {
                        toBeRemoveds.Add(saleId);
                    }

                    for (int i = 0; i < toBeRemoveds.Count; i++)
                    {
                        _gameDynamicModel.RemoveSale(toBeRemoveds[i]);
                    }
                }

                RefreshWarehouses();

                onSuccess(purchase);
            },
            (CallBase reply) =>
            {
                // On success LastServerErrorCode is left unchanged; it is set only here.
                LastServerErrorCode = reply.errorCode;
                onFailure();
            });
        }

        /// <summary>
        /// Any successful CallTestTid reply counts as valid; the reply's content is not read. Test
        /// accounts with test-purchase analytics off skip the server check and succeed at once.
        /// </summary>
        protected void CheckInAppPurchaseValidity(string serverToken, Action onSuccess, Action onFailure)
        {
            if (!_nativeInAppSystem.isTestAccount || _analyticsSettings.areTestPurchaseAnalyticsEnabled)
            {
                CallTestTid call = _testInAppFactory.Create();
                call.tid = serverToken;
                call.Call((reply) => { onSuccess(); },
                (CallBase reply) =>
                {
                    LastServerErrorCode = reply.errorCode;
                    onFailure();
                });
            }
            else
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Clears the warehouse and builds a fresh ISale for each sale id present in the dynamic
        /// model, skipping ids with no model. All sales are registered before ResolveAllReferences
        /// runs, so a reference between two sales can resolve in either order.
        /// </summary>
        public virtual void RefreshWarehouses()
        {
            _salesWarehouse.Clear();

            foreach (string saleId in _gameDynamicModel.Sales)
            {
                var saleDynamicModel = _gameDynamicModel.GetSale(saleId);
                if (saleDynamicModel != null)
                {
                    ISale sale = _saleFactory.Create();
                    sale.AssociateWith(saleDynamicModel);
                    _salesWarehouse.Register(saleId, sale);

                    AssignSale(sale);
                }
            }

            _salesWarehouse.ResolveAllReferences();
        }

        protected void AssignSale(ISale sale)
        {
            // PlayerPrefs keeps the last assigned id across sessions, so an unchanged single sale
            // is reported once. With sales A and B, each rebuild stores A and then B, so A differs
            // again on the next rebuild and both are reported again.
            if (PlayerPrefs.GetString("CURRENT_SALE") != sale.Id)
            {
                SendSaleAssignedAnalytic(sale);
                PlayerPrefs.SetString("CURRENT_SALE", sale.Id);
            }
        }

        protected void SendPurchaseAnalytic(ISale sale)
        {
            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[sale.InApp.sku];

            // The context is fixed to "SALE" rather than a caller context.
            _analyticsProvider.SendEvent(new BusinessEvent(sale.InApp.code, sale.InApp.id, nativeInApp.priceValue,
                nativeInApp.price, nativeInApp.currencyCode, "SALE", _nativeInAppSystem.receipt,
                    _nativeInAppSystem.signature));

            // The funnel event is sent only for users with a funnel value of 0 or above.
            if (_userModel.funnel >= 0)
            {
                string[] flow1 = new string[3] { "Sales", _funnelSystem.FunnelId, "Purchased" };
                _analyticsProvider.SendEvent(new DesignEvent(sale.Id, null, flow1));
            }

            // One addition event per resource, with no filter on amount or type.
            int length = sale.InApp.GetResourcesCount();
            for (int i = 0; i < length; ++i)
            {
                string resource = sale.InApp.GetResourceType(i);
                int quantity = sale.InApp.GetResourceAmount(i);
                _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Addition,
                    sale.InApp.code, sale.InApp.id, quantity, resource));
            }
        }

        protected void SendPurchaseFailedAnalytic(ISale sale, EError error)
        {
            // Cancels are sent as design events, while other errors are sent as error events.
            if (error == EError.NATIVE_CANCELED)
            {
                string[] flow = new string[2] { "Sales", "Canceled" };
                _analyticsProvider.SendEvent(new DesignEvent(sale.Id, null, flow));

                if (_userModel.funnel >= 0)
                {
                    string[] flow1 = new string[3] { "Sales", _funnelSystem.FunnelId, "Canceled" };
                    _analyticsProvider.SendEvent(new DesignEvent(sale.Id, null, flow1));
                }
            }
            else
            {
                ErrorEvent.ESeverity severity = ErrorEvent.ESeverity.Error;
                // INVALID_TOKEN and NATIVE_ERROR are logged as Info. SERVER_ERROR and any other
                // value are logged as Error, under a name such as SALE_ERROR_SERVER_ERROR.
                if (error == EError.INVALID_TOKEN || error == EError.NATIVE_ERROR)
                {
                    severity = ErrorEvent.ESeverity.Info;
                }

                _analyticsProvider.SendEvent(new ErrorEvent("SALE_ERROR_" + error, severity,
                    "Failed to purchase sale with error " + error));
            }
        }

        protected void SendSaleAssignedAnalytic(ISale sale)
        {
            string[] flow = new string[2] { "Sales", "Assigned" };
            _analyticsProvider.SendEvent(new DesignEvent(sale.Id, null, flow));
        }

        #region Zenject.IInitializable implementation
        public void Initialize()
        {
            // Starts with no error recorded; LastServerErrorCode keeps its default of 0.
            LastOperationError = EError.NONE;
        }

        #endregion
    }
}
