/*
 * Validates and sends chest-opening requests for the local player and, on success, removes the
 * opened chest and passes the server's prizes to the caller. Every public action first resolves
 * the chest through GetChest, which searches the player's free chests before the chest warehouse.
 * It then checks the opening state, the server time and, for paid paths, the premium balance, and
 * reports the first failed check through the error callback without contacting the server. When
 * the checks pass, it builds a typed call from the call factory, stamps it with the chest id and
 * the server timestamp, and sends it. Instant prices come from the remaining opening time, which
 * the resources warehouse converts to premium.
 */
using System;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.chests;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.controllers;
using zaltanix.corebase.utils;
using zaltanix.resources;
using zaltanix.warehouses;

namespace zaltanix.chests
{
	public class ChestSystem
	{
		public delegate void OnChestError(int errorCode);

		public delegate void OnChestStartOpenSuccess();

		public delegate void OnChestSuccess(GachaPrizesModel[] prizes);

		[Zenject.Inject(Id = "localplayer")]
		private IGameDynamicModel _gameDynamicModel;

		[Zenject.Inject]
		private IGameStaticModel _gameStaticModel;

		[Zenject.Inject]
		private ServerTimeController _serverTime;

		[Zenject.Inject]
		private BuildingsController _buildingsController;

		[Zenject.Inject]
		private zaltanix.coreserver.calls.CallFactory _callFactory;

		[Zenject.Inject]
		private Zaltanix.Core.Game.Base.Warehouses.IWarehouse<ChestModel> _chestWarehouse;

		/// <summary>
		/// Asks the server to begin the timed opening of a closed chest. An id that matches no
		/// chest fails with ChestsInvalidInstanceId, and a chest that is already opening fails with
		/// ChestsInvalidState. The success handler only invokes the callback; it neither changes
		/// the chest's fields nor removes the chest.
		/// </summary>
		public void StartOpen(string chestId, OnChestStartOpenSuccess successCallback, OnChestError errorCallback)
		{
			bool isFreeChest;
			ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
			if (chest == null)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
				return;
			}

			if (chest.isOpening)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
				return;
			}

			int serverTimeStamp = _serverTime.GetServerTimestamp();

			CallStartOpen call = _callFactory.Create<CallStartOpen>();
			call.Id = chestId;
			call.Time = serverTimeStamp;
			// The first lambda runs when the call succeeds and the second when it fails. The
			// server's own error code is not passed on: every failure becomes ResultCallError.
			call.Call(
				x =>
				{
					if (successCallback != null)
					{
						successCallback();
					}
				},
				x =>
				{
					CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
				});
		}

		/// <summary>
		/// Opens a chest that has not started opening by paying premium, priced as in
		/// ValidateResources. The checks run in order (existence, not already opening, then
		/// balance), and only the first failure is reported.
		/// </summary>
		public void OpenInstantly(string chestId, string chestInventoryIndex, OnChestSuccess successCallback, OnChestError errorCallback)
		{
			bool isFreeChest;
			ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
			if (chest == null)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
				return;
			}

			if (chest.isOpening)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
				return;
			}

			if (!ValidateResources(chest))
			{
				CallChestErrorCallback(ErrorCodes.ChestsNotEnoughResources, errorCallback);
				return;
			}

			int serverTimeStamp = _serverTime.GetServerTimestamp();

			CallOpenInstantly call = _callFactory.Create<CallOpenInstantly>();
			call.Id = chestId;
			call.Time = serverTimeStamp;
			call.Call(
				x =>
				{
					// The chest is removed before the caller's callback runs, so the callback
					// already sees it gone. chestInventoryIndex selects the inventory entry, while
					// chestId unregisters the warehouse entry.
					RemoveChest(chestId, chestInventoryIndex, isFreeChest);

					CallOpenInstantly c = (CallOpenInstantly)x;
					if (successCallback != null)
					{
						successCallback(c.prizes);
					}
				},
				x =>
				{
					CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
				});
		}

		/// <summary>
		/// Collects a chest whose timed opening is complete. The chest must be opening and the
		/// server time must be at or past finishOpenTime. For example, with finishOpenTime
		/// 12:00:00, a call at 11:59:59 fails with ChestsInvalidTime and a call at 12:00:00
		/// proceeds.
		/// </summary>
		public void FinishOpen(string chestId, string chestInventoryIndex, OnChestSuccess successCallback, OnChestError errorCallback)
		{
			bool isFreeChest;
			ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
			if (chest == null)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
				return;
			}

			if (!chest.isOpening)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
				return;
			}

			if (_serverTime.GetServerTime() < chest.finishOpenTime)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
				return;
			}

			int serverTimeStamp = _serverTime.GetServerTimestamp();

			CallFinishOpen call = _callFactory.Create<CallFinishOpen>();
			call.Id = chestId;
			call.Time = serverTimeStamp;
			call.Call(
				x =>
				{
					RemoveChest(chestId, chestInventoryIndex, isFreeChest);

					CallFinishOpen c = (CallFinishOpen)x;
					if (successCallback != null)
					{
						successCallback(c.prizes);
					}
				},
				x =>
				{
					CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
				});
		}

		/// <summary>
		/// Runs the same checks as FinishOpen but sends CallFinishOpenFree and takes no inventory
		/// index.
		/// </summary>
		public void FinishOpenFree(string chestId, OnChestSuccess successCallback, OnChestError errorCallback)
		{
			bool isFreeChest;
			ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
			if (chest == null)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
				return;
			}

			if (!chest.isOpening)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
				return;
			}

			if (_serverTime.GetServerTime() < chest.finishOpenTime)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
				return;
			}

			int serverTimeStamp = _serverTime.GetServerTimestamp();

			CallFinishOpenFree call = _callFactory.Create<CallFinishOpenFree>();
			call.Id = chestId;
			call.Time = serverTimeStamp;
			call.Call(
				x =>
				{
					RemoveChest(chestId, chestId, isFreeChest);

					CallFinishOpenFree c = (CallFinishOpenFree)x;
					if (successCallback != null)
					{
						successCallback(c.prizes);
					}
				},
				x =>
				{
					CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
				});
		}

		/// <summary>
		/// Pays to end an opening in progress. The server time must lie in the half-open range from
		/// startOpenTime up to finishOpenTime. With a start of 10:00 and a finish of 11:00, a call
		/// at 10:30 passes, while calls at 09:59 and at 11:00 fail with ChestsInvalidTime. From
		/// 11:00 on, FinishOpen's time check passes instead.
		/// </summary>
		public void FinishOpenInstantly(string chestId, string chestInventoryIndex, OnChestSuccess successCallback, OnChestError errorCallback)
		{
			bool isFreeChest;
			ChestDynamicModel chest = GetChest(chestId, out isFreeChest);
			if (chest == null)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidInstanceId, errorCallback);
				return;
			}

			if (!chest.isOpening)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidState, errorCallback);
				return;
			}

			DateTime currentTime = _serverTime.GetServerTime();
			if (currentTime < chest.startOpenTime || currentTime >= chest.finishOpenTime)
			{
				CallChestErrorCallback(ErrorCodes.ChestsInvalidTime, errorCallback);
				return;
			}

			// The price comes from the remaining time, so it shrinks as finishOpenTime approaches.
			if (!ValidateResources(chest))
			{
				CallChestErrorCallback(ErrorCodes.ChestsNotEnoughResources, errorCallback);
				return;
			}

			int serverTimeStamp = _serverTime.GetServerTimestamp();

			CallFinishOpenInstantly call = _callFactory.Create<CallFinishOpenInstantly>();
			call.Id = chestId;
			call.Time = serverTimeStamp;
			call.Call(
				x =>
				{
					RemoveChest(chestId, chestInventoryIndex, isFreeChest);

					CallFinishOpenInstantly c = (CallFinishOpenInstantly)x;
					if (successCallback != null)
					{
						successCallback(c.prizes);
					}
				},
				x =>
				{
					CallChestErrorCallback(ErrorCodes.ResultCallError, errorCallback);
				});
		}

		/// <summary>
		/// Returns finishOpenTime minus the current server time. The result is negative once the
		/// finish time has passed: a finish of 12:00 read at 12:05 gives minus five minutes.
		/// </summary>
		public TimeSpan GetOpenTimeLeft(ChestDynamicModel chestModel)
		{
			DateTime currentTime = _serverTime.GetServerTime();
			TimeSpan timeLeft = chestModel.finishOpenTime - currentTime;
			return timeLeft;
		}

		/// <summary>
		/// For a chest that is not opening, returns the full template duration. time_to_open is in
		/// seconds, and TimeSpan normalises seconds above 59, so 3600 gives one hour.
		/// </summary>
		public TimeSpan GetOpenTimeLeft(ChestModel chestModel)
		{
			TimeSpan timeLeft;
			if (chestModel.data.isOpening)
			{
				timeLeft = GetOpenTimeLeft(chestModel.data);
			}
			else
			{
				timeLeft = new TimeSpan(0, 0, chestModel.template.time_to_open);
			}
			return timeLeft;
		}

		public int GetOpenInstantlyPriceQuantity(ChestDynamicModel chestModel, out TimeSpan timeLeft)
		{
			timeLeft = GetOpenTimeLeft(chestModel);
			return GetOpenInstantlyPriceQuantity(timeLeft);
		}

		public int GetOpenInstantlyPriceQuantity(ChestModel chestModel, out TimeSpan timeLeft)
		{
			timeLeft = GetOpenTimeLeft(chestModel);
			return GetOpenInstantlyPriceQuantity(timeLeft);
		}

		/// <summary>
		/// Truncates the remaining time to whole seconds with Floor, then asks the resources
		/// warehouse to convert that many units of the time resource into a premium amount. For
		/// example, 90.7 s becomes 90, while -0.3 s becomes -1.
		/// </summary>
		private int GetOpenInstantlyPriceQuantity(TimeSpan timeLeft)
		{
			ResourcesWarehouse resourcesWarehouse = _buildingsController.resources;
			int seconds = (int)System.Math.Floor(timeLeft.TotalSeconds);
			return resourcesWarehouse.CalculateConversionToPremium("time", seconds);
		}

		/// <summary>
		/// Returns the id of the premium resource that instant opening costs, as reported by the
		/// resources warehouse.
		/// </summary>
		public string GetOpenInstantlyPriceResource()
		{
			ResourcesWarehouse resourcesWarehouse = _buildingsController.resources;
			return resourcesWarehouse.GetPremiumId();
		}

		/// <summary>
		/// Returns true when the current premium balance covers the instant price. Equality passes,
		/// so a balance of 50 against a price of 50 is enough. The ChestModel pairs the dynamic
		/// state with its static template, so the ChestModel overload can choose between the
		/// remaining time and the full template time.
		/// </summary>
		private bool ValidateResources(ChestDynamicModel chestModel)
		{
			ResourcesWarehouse resourcesWarehouse = _buildingsController.resources;
			int premiumQuantity = resourcesWarehouse.GetPremium();

			TimeSpan timeLeft;
			// A chest that is not opening, free or the player's, is priced by its template's opening time.
			int chestPrice = GetOpenInstantlyPriceQuantity(new ChestModel(chestModel, _gameStaticModel.GetChest(chestModel.templateId)), out timeLeft);
			if (premiumQuantity < chestPrice)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lets every caller pass a null error callback; in that case the error code is dropped.
		/// </summary>
		private void CallChestErrorCallback(int errorCode, OnChestError errorCallback)
		{
			if (errorCallback != null)
			{
				errorCallback(errorCode);
			}
		}

		/// <summary>
		/// Looks in the free-chest list first and only then in the chest warehouse, so an id
		/// present in both resolves to the free chest. isFreeChest is false whenever the warehouse
		/// path is taken, including when neither source has the id and null is returned.
		/// </summary>
		private ChestDynamicModel GetChest(string chestId, out bool isFreeChest)
		{
			ChestDynamicModel chest;

			chest = _gameDynamicModel.GetFreeChest(chestId);
			if (chest != null)
			{
				isFreeChest = true;
				return chest;
			}

			isFreeChest = false;
			ChestModel chestModel = _chestWarehouse.Find(chestId);
			if (chestModel != null)
			{
				chest = chestModel.data;
			}
			return chest;
		}

		/// <summary>
		/// Removes the inventory entry from the free list or the player list according to
		/// isFreeChest. In both cases it then unregisters the chest id from the warehouse.
		/// </summary>
		private void RemoveChest(string chestId, string chestInventoryIndex, bool isFreeChest)
		{
			if (isFreeChest)
			{
				_gameDynamicModel.RemoveFreeChest(chestInventoryIndex);
			}
			else
			{
				_gameDynamicModel.RemovePlayerChest(chestInventoryIndex);
			}
			_chestWarehouse.Unregister(chestId);
		}
	}
}
