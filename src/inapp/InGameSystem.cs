/*
 * Buys an in-game item with in-game resources through a single CallInGame server request, without
 * the native store. A Purchase overload stores the context and one of two callback styles, then
 * marks LastPurchaseResult IN_PROCESS so overlapping calls are ignored. The server reply sets
 * SUCCESS or ERROR before the stored callback runs. On success, design and resource events record
 * what was spent and what was gained.
 */
using zaltanix.coreserver.calls;
using Zenject;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;
using System;
using zaltanix.kernel;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;

namespace zaltanix.inapp
{
    public class InGameSystem : IInGameSystem, Zenject.IInitializable
    {
        private string _context;
        /// <summary>
        /// Only one of the two callbacks is set per purchase, so each result reaches exactly one
        /// callback style.
        /// </summary>
        private OnPurchase _purchaseFinishedAction;
        private OnInGamePurchaseEnds _onPurchaseEnds;

        [Inject] protected IAnalyticsProvider _analyticsProvider = null;

        public InGameStaticModel InGame { get; protected set; }

        public PURCHASE_RESULT LastPurchaseResult { get; protected set; }

        [Obsolete("Purchase(InGameStaticModel, string, OnPurchase) method is deprecated, " +
                "please use Purchase(InAppStaticModel, string, OnInGamePurchaseEnds) instead.")]
        public void Purchase(InGameStaticModel inGame, string context, OnPurchase purchaseFinishedAction)
        {
            // A purchase already running makes this call a no-op, and the callback is never
            // invoked.
            if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
                return;

            _purchaseFinishedAction = purchaseFinishedAction;
            // Clearing the other callback stops a callback left over from a previous purchase from
            // firing too.
            _onPurchaseEnds = null;
            CommonPurchase(inGame, context);
        }

        public void Purchase(InGameStaticModel inGame, string context, OnInGamePurchaseEnds onPurchaseEnds)
        {
            if (LastPurchaseResult == PURCHASE_RESULT.IN_PROCESS)
                return;

            _onPurchaseEnds = onPurchaseEnds;
            _purchaseFinishedAction = null;
            CommonPurchase(inGame, context);
        }

        private void CommonPurchase(InGameStaticModel inGame, string context)
        {
            _context = context;
            InGame = inGame;
            LastPurchaseResult = PURCHASE_RESULT.IN_PROCESS;

            RequestInGame();
        }

        private void RequestInGame()
        {
            // Resolved from the scene's container at call time, so a SceneContext must be present.
            CallInGame callInGame = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<CallInGame>();
            callInGame.inGame = InGame.id;
            callInGame.Call((CallBase callData) =>
            {
                // The result is set before the callbacks run, so a callback reading
                // LastPurchaseResult sees SUCCESS rather than IN_PROCESS.
                LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
                SendEvents();

                if (_purchaseFinishedAction != null)
                    _purchaseFinishedAction(LastPurchaseResult);

                if (_onPurchaseEnds != null)
                    _onPurchaseEnds(callData as CallInGame);
            },
            (CallBase callData) =>
            {
                // Any server failure ends as ERROR; there is no cancel state for in-game
                // purchases.
                LastPurchaseResult = PURCHASE_RESULT.ERROR;

                if (_purchaseFinishedAction != null)
                    _purchaseFinishedAction(LastPurchaseResult);

                if (_onPurchaseEnds != null)
                    _onPurchaseEnds(callData as CallInGame);
            });
        }

        private void SendEvents()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string[] flow = new string[2] { _context, "InGame" };
            _analyticsProvider.SendEvent(new DesignEvent(InGame.id, values, flow));

            // For a model with amount 50 of resource "gems" and amount_result 1 of result_resource
            // "chest", this sends a subtraction of 50 gems and an addition of 1 chest.
            _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Substraction,
                _context, InGame.id, InGame.amount, InGame.resource));
            _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Addition,
                _context, InGame.id, InGame.amount_result, InGame.result_resource));
        }

        #region Zenject.IInitializable implementation
        public void Initialize()
        {
            // Sets the initial state so the first Purchase call passes the IN_PROCESS guard.
            LastPurchaseResult = PURCHASE_RESULT.SUCCESS;
        }
        #endregion
    }
}
