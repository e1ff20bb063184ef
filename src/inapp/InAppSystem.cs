/*
 * Runs a real-money store purchase from start to end. A Purchase overload stores the product, the
 * context and one caller callback, then starts the native store purchase. On native success, the
 * receipt and price data go to the server through CallInApp, and the server reply is handed to the
 * stored callback. The server transaction id is also checked with CallTestTid before purchase
 * analytics are sent, unless this is a test account and test analytics are off. While
 * LastPurchaseResult is IN_PROCESS, new Purchase calls are ignored. RestartManager's inactivity
 * check stays off until a result is delivered.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;
using System;
using zaltanix.kernel;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using zaltanix.coreserver.enums;
using Zaltanix.Core.Analytics;
using UnityEngine;

namespace zaltanix.inapp
{
    public class InAppSystem : MonoBehaviour, IInAppSystem, Zenject.IInitializable
    {
        /// <summary>
        /// Filled by Zenject injection; the null initialisers only silence unassigned-field
        /// warnings.
        /// </summary>
        [Inject] protected INativeInAppSystem _nativeInAppSystem = null;
        [Inject] protected IAnalyticsProvider _analyticsProvider = null;
        [Inject] protected RestartManager _restartManager = null;
        [Inject] protected AnalyticsSettings _analyticsSettings = null;

        /// <summary>
        /// Codes from the CallTestTid failure reply are cast to this enum. A code not listed is
        /// still cast, and its ToString gives the bare number.
        /// </summary>
        public enum EServerCheckError
        {
            NotFound = 800,
            InvalidReceipt = 803
        }

        /// <summary>
        /// Starts as SUCCESS from Initialize. It also serves as the busy flag checked by both
        /// Purchase overloads.
        /// </summary>
        public PURCHASE_RESULT LastPurchaseResult { get; protected set; }

        public InAppStaticModel InApp { get; protected set; }

        /// <summary>
        /// After a Purchase call only one of these two callbacks is set. The one that is set
        /// decides which CallPurchaseEvent overload delivers the result.
        /// </summary>
        private OnPurchase _purchaseFinishedAction;
        private OnPurchaseEnds _onPurchaseEnds;
        private string _context;

        [Obsolete("Purchase(InAppStaticModel, string, OnPurchase) method is deprecated, " +
                "please use Purchase(InAppStaticModel, string, OnPurchaseEnds) instead.")]
        public void Purchase(InAppStaticModel inApp, string context, OnPurchase purchaseFinishedAction)
        {
            // A purchase already running makes this call a silent no-op; the caller's callback is
            // never invoked.
            if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
                return;

            _purchaseFinishedAction = purchaseFinishedAction;
            // Clearing the other callback keeps a callback from an earlier purchase from also
            // receiving this result.
            _onPurchaseEnds = null;
            CommonPurchase(inApp, context);
        }

        public void Purchase(InAppStaticModel inApp, string context, OnPurchaseEnds onPurchaseEnds)
        {
            if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
                return;

            _onPurchaseEnds = onPurchaseEnds;
            _purchaseFinishedAction = null;
            CommonPurchase(inApp, context);
        }

        private void CommonPurchase(InAppStaticModel inApp, string context)
        {
            // InApp and _context are stored before the loaded check, so the error path and later
            // analytics read the current product.
            InApp = inApp;
            _context = context;

            // If native products are not loaded, the store is not contacted. The error result goes
            // through the same path as a native failure.
            if (!_nativeInAppSystem.areNativeInAppsLoaded)
            {
                LastPurchaseResult = PURCHASE_RESULT.ERROR;
                OnPurchaseFinished(PURCHASE_RESULT.ERROR);
                return;
            }

            LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;

            // Kept off until CallPurchaseEvent turns it back on, so the game is not restarted for
            // inactivity while the store UI is up.
            _restartManager.isInactivityCheckDisabled = true;

            TrackCheckoutInitiated();

            // OnPurchaseFinished is the native completion callback and continues the flow.
            _nativeInAppSystem.Purchase(InApp.sku, OnPurchaseFinished);
        }

        private void TrackCheckoutInitiated()
        {
            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];

            CheckoutInitiatedEvent evt = new CheckoutInitiatedEvent(
                InApp.code, InApp.id, nativeInApp.priceValue, nativeInApp.currencyCode);
            _analyticsProvider.SendEvent(evt);
        }

        /// <summary>
        /// Failure results end the purchase here; only SUCCESS moves on to the server request.
        /// </summary>
        private void OnPurchaseFinished(PURCHASE_RESULT result)
        {
            if (result != PURCHASE_RESULT.SUCCESS)
            {
                if (_onPurchaseEnds != null)
                {
                    // This freshly resolved CallInApp is never sent. It only carries a result
                    // code: -1 for CANCEL and 2 for any other failure, which CallPurchaseEvent
                    // maps back to an enum value.
                    CallInApp call = GameObject.FindObjectOfType<SceneContext>().Container.Resolve<CallInApp>();

                    if(result == PURCHASE_RESULT.CANCEL)
                        call.result = -1;
                    else
                        call.result = 2;

                    CallPurchaseEvent(call);
                }

                if (_purchaseFinishedAction != null)
                    CallPurchaseEvent(_nativeInAppSystem.lastPurchaseResult);

                return;
            }

            RequestInApp();
        }

        private void RequestInApp()
        {
            // The container is looked up from the scene at call time, so a SceneContext must exist
            // in the loaded scene.
            SceneContext sceneContext = GameObject.FindObjectOfType<SceneContext>();
            DiContainer diContainer = sceneContext.Container;

            CallInApp callInApp = diContainer.Resolve<CallInApp>();
            callInApp.inApp = InApp.id;
            callInApp.receipt = _nativeInAppSystem.receipt;

            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
            callInApp.Idfa = GetIDFA();
            callInApp.Quantity = nativeInApp.priceValue.ToString();
            callInApp.QuantityStrign = nativeInApp.price;
            callInApp.CurrencyCode = nativeInApp.currencyCode;
            callInApp.PackName = InApp.id;


            // The signature is copied only when non-empty; otherwise key keeps whatever the
            // resolved call already holds.
            if (!string.IsNullOrEmpty(_nativeInAppSystem.signature))
            {
                callInApp.key = _nativeInAppSystem.signature;
            }
            callInApp.Call((CallBase reply) =>
            {
                // Verification and purchase analytics run for real accounts, and for test accounts
                // only when test-purchase analytics are enabled.
                if (!_nativeInAppSystem.isTestAccount || _analyticsSettings.areTestPurchaseAnalyticsEnabled)
                {
                    string tid = (reply as CallInApp).tid;
                    VerifyInApp(tid, diContainer);
                }
                else
                {
                    SendEventsToAnalytics();
                }

                // The caller is notified in the same reply handler right after VerifyInApp is
                // started. The callback does not depend on the verification outcome.
                if (_purchaseFinishedAction != null)
                    CallPurchaseEvent(PURCHASE_RESULT.SUCCESS);

                if (_onPurchaseEnds != null)
                    CallPurchaseEvent(reply as CallInApp);
            },
            (CallBase reply) =>
            {
                if (_purchaseFinishedAction != null)
                    CallPurchaseEvent(PURCHASE_RESULT.ERROR);

                if (_onPurchaseEnds != null)
                    CallPurchaseEvent(reply as CallInApp);
            });
        }

        /// <summary>
        /// Reads the Android advertising id through Java calls. It falls back to
        /// SystemInfo.deviceModel when ad tracking is limited, when the id is empty, or when any of
        /// the Java calls throws. SalesSystem uses it as well.
        /// </summary>
        public static string GetIDFA()
        {
            string idfaFinal = "";
            string idfa = "";
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject adInfo =
                    client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

                idfa = adInfo.Call<string>("getId").ToString();

                if (adInfo.Call<bool>("isLimitAdTrackingEnabled") || string.IsNullOrEmpty(idfa))
                {
                    idfaFinal = SystemInfo.deviceModel;
                }
                else
                {
                    idfaFinal = idfa;
                }
            }
            catch (Exception)
            {
                idfaFinal = SystemInfo.deviceModel;
            }

            return idfaFinal;
        }

        /// <summary>
        /// Sends a started analytic, then a success or failed analytic depending on the CallTestTid
        /// reply. Purchase analytics are sent only when the reply's v flag is true.
        /// </summary>
        private void VerifyInApp(string tid, DiContainer container)
        {
            SendServerCheckStartedAnalytic(InApp);

            CallTestTid callTestTid = container.Resolve<CallTestTid>();
            callTestTid.tid = tid;
            callTestTid.Call((CallBase reply) =>
            {
                SendServerCheckSuccessAnalytic(InApp);

                if (callTestTid.v)
                    SendEventsToAnalytics();
            },
            (CallBase reply) =>
            {
                // The raw server error code becomes the enum, for example 803 gives
                // InvalidReceipt.
                EServerCheckError error = (EServerCheckError)reply.errorCode;

                SendServerCheckFailedAnalytic(InApp, error);
            });
        }

        [Obsolete("CallPurchaseEvent(PURCHASE_RESULT) method is deprecated, " +
                "please use CallPurchaseEvent(CallInApp) instead.")]
        private void CallPurchaseEvent(PURCHASE_RESULT purchaseResult)
        {
            _restartManager.isInactivityCheckDisabled = false;
            LastPurchaseResult = purchaseResult;

            if (_purchaseFinishedAction != null)
                _purchaseFinishedAction(LastPurchaseResult);
        }

        private void CallPurchaseEvent(CallInApp call)
        {
            // Turns inactivity checks back on whatever the result, ending the window opened in
            // CommonPurchase.
            _restartManager.isInactivityCheckDisabled = false;

            // Any result other than -1 and 1, such as a server error reply, ends as an error.
            switch (call.result)
            {
                case -1:
                    LastPurchaseResult = PURCHASE_RESULT.CANCEL;
                    break;
                case 1:
                    LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
                    break;
                case 2:
                default:
                    LastPurchaseResult = PURCHASE_RESULT.ERROR;
                    break;
            }

            if (_onPurchaseEnds != null)
                _onPurchaseEnds(call);
        }

        /// <summary>
        /// Sends a design event under the flow (context, "InApp"), a price debug event, and a
        /// business event carrying receipt and signature. It then sends one addition event per
        /// granted resource. For resources ("gold", 100) and ("-", 0), only the gold event is sent.
        /// </summary>
        private void SendEventsToAnalytics()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string[] flow = new string[2] { _context, "InApp" };
            _analyticsProvider.SendEvent(new DesignEvent(InApp.id, values, flow));

            SendInAppDebugEvent(InApp);

            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];

            _analyticsProvider.SendEvent(new BusinessEvent(InApp.code, InApp.id, nativeInApp.priceValue,
                nativeInApp.price, nativeInApp.currencyCode, _context, _nativeInAppSystem.receipt,
                _nativeInAppSystem.signature));


            int length = InApp.GetResourcesCount();
            for (int i = 0; i < length; ++i)
            {
                string resource = InApp.GetResourceType(i);
                int quantity = InApp.GetResourceAmount(i);
                // Skips zero or negative amounts, and types that are empty or "-".
                if ((quantity >= 1) && !string.IsNullOrEmpty(resource) && resource != "-")
                {
                    _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Addition,
                        _context, InApp.id, quantity, resource));
                }
            }
        }

        /// <summary>
        /// The event name is the price value and currency code joined by a space, such as "4.99
        /// USD". The flow ends with the product code.
        /// </summary>
        private void SendInAppDebugEvent(InAppStaticModel inApp)
        {
            NativeInApp nativeInApp = _nativeInAppSystem.nativeInApps[InApp.sku];
            string[] flow = new string[4] { "InApps", "Debug", "Price Check", inApp.code };
            _analyticsProvider.SendEvent(new DesignEvent(nativeInApp.priceValue + " " + nativeInApp.currencyCode, null, flow));
        }

        private void SendServerCheckStartedAnalytic(InAppStaticModel inApp)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string[] flow = new string[3] { "InApps", "Server", "Started" };
            _analyticsProvider.SendEvent(new DesignEvent(inApp.id, values, flow));
        }

        private void SendServerCheckSuccessAnalytic(InAppStaticModel inApp)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string[] flow = new string[3] { "InApps", "Server", "Success" };
            DesignEvent serverCheckSuccessEvt = new DesignEvent(inApp.id, values, flow);
            _analyticsProvider.SendEvent(serverCheckSuccessEvt);
        }

        private void SendServerCheckFailedAnalytic(InAppStaticModel inApp, EServerCheckError error)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            // The enum name, or the bare number for an unlisted code, is stored under the key
            // "error:".
            values.Add("error:", error.ToString());
            string[] flow = new string[3] { "InApps", "Server", "Failed" };
            _analyticsProvider.SendEvent(new DesignEvent(inApp.id, values, flow));

            // Logged at Info severity, so a failed check is recorded without being raised as an
            // error.
            _analyticsProvider.SendEvent(new ErrorEvent(error.ToString(), ErrorEvent.ESeverity.Info,
                "Failed to check InApp purchase of " + inApp.id + " with the server."));
        }

        #region Zenject.IInitializable implementation

        public void Initialize()
        {
            // Any value other than IN_PROCESS would do here; SUCCESS lets the first Purchase call
            // pass the guard.
            LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
        }
        #endregion
    }
}
