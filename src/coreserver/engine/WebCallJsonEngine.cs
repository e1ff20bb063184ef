/*
 * Sends server calls as signed form posts and writes the JSON reply back into the call object.
 * Calls with PRIORITY_NOW start their own coroutine at once. All other calls go through the
 * scheduler and a single loop that checks for work each frame and sends one call at a time.
 * Network failures are retried up to three attempts in total, and each finished call is reported
 * on the message bus as a success, a server error or a client error.
 */
using System;
using System.Collections;
using Zaltanix.Core.Analytics;
using zaltanix.coreserver.calls;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using Zaltanix.Core.Game.Server.Engine;
using Zaltanix.Kernel;
using Zaltanix.Server.Engine;
using Zaltanix.Server.Engine.Events;
using zaltanix.json;
using zaltanix.security;
using Zaltanix.Messaging;

namespace zaltanix.coreserver.engine
{
	public class WebCallJsonEngine : MonoBehaviour, IWebCallEngine
	{
		[HideInInspector] [Inject] public IWebCallScheduler _scheduler;
		[HideInInspector] [Inject] public ISecuritySigner signer;
		[HideInInspector] [Inject] public CoreServerSettings settings;
		[HideInInspector] [Inject] public IJsonSystem json;
		[Inject] private IMessageBusGlobalSubscriber _messageBus;
		[HideInInspector] [Inject] public IAnalyticsProvider _analyticsProvider;
		[InjectOptional] private WebCallJsonEngineSettings _settings;

		private Coroutine _sendCallsCoroutine;

		// Use this for initialization
		void Start()
		{
			InitEngine();
		}

		public void AddNewCall(CallBase newCall)
		{
			// Allows three attempts in total: leftTries drops from 3 to 2 to 1 on the first two
			// network failures, and the third failure reaches 0 and ends the call with
			// ConnectionError.
			newCall.leftTries = 3;
			DoProcessCall(newCall);
		}

		/// <summary>
		/// Also used for retries, so a retried scheduled call goes to the back of its priority
		/// queue.
		/// </summary>
		void DoProcessCall(CallBase call)
		{
			if (call.priority == CallBase.ePriority.PRIORITY_NOW)
			{
				StartCoroutine(ProcessCall(call));
			}
			else
			{
				_scheduler.AddRequest(call);
			}
		}

		public void InitEngine()
		{
			// Stops any existing send loop first, so only one loop ever runs.
			if (_sendCallsCoroutine != null)
			{
				StopCoroutine(_sendCallsCoroutine);
			}
			_sendCallsCoroutine = StartCoroutine(SendCalls());
		}

		/// <summary>
		/// Stops all coroutines, including PRIORITY_NOW calls in flight, which then get no result.
		/// The send loop is restarted afterwards.
		/// </summary>
		public void Stop()
		{
			_scheduler.Clear();
			StopAllCoroutines();
			_sendCallsCoroutine = null;
			InitEngine();
		}

		IEnumerator SendCalls()
		{
			while (true)
			{
				yield return null;
				var callToProcess = _scheduler.GetNextCallToProcess();
				if (callToProcess != null)
				{
					// Waiting for the call to finish keeps scheduled calls strictly one at a time.
					yield return StartCoroutine(ProcessCall(callToProcess));
				}
			}
		}

		private IEnumerator ProcessCall(CallBase call)
		{
			string data2 = "";
			WWWForm form = new WWWForm();
			string data = json.SerializeObject(call.callParameters);
			// The signature covers exactly the serialized JSON string that is sent in the data
			// field.
			data2 = signer.Sign(data);
			form.AddField("data", data);
			form.AddField("data2", data2);
			
			var url = call.command;
			// serverURL ends with a slash, so a leading slash on the command is removed before the
			// two are joined.
			if (url.StartsWith("/"))
			{
				url = url.Substring(1);
			}
			Debug.Log(settings.serverURL + url.Replace("//","/"));
			Debug.Log(data);
			using var webCall = UnityWebRequest.Post(settings.serverURL + url, form);
			_messageBus.Notify<CallStartedEvent>(new CallStartedEvent(call));
			yield return webCall.Send();

			Debug.Log (webCall.downloadHandler.text);

			//check if call failed
			if (webCall.isNetworkError)
			{
				// Only network errors are retried; HTTP error replies go to the parsing branch
				// below.
				call.leftTries--;
				if (call.leftTries > 0)
				{
					DoProcessCall(call);
				}
				else
				{
					call.result = 0;
					call.errorCode = ErrorCodes.ConnectionError;
					call.ProcessResult();
					_messageBus.Notify<CallServerErrorEvent>(new CallServerErrorEvent(call, call.errorCode,webCall.downloadHandler.text));
				}
			}
			else
			{
				try
				{
					// Writes the reply's fields onto the call itself, so result and errorCode hold
					// the server's values before ProcessResult runs.
					json.PopulateObject(webCall.downloadHandler.text, call);
					call.ProcessResult();
					if (IsServerReplyError(call))
					{
						_messageBus.Notify<CallServerErrorEvent>(new CallServerErrorEvent(call, call.errorCode,webCall.downloadHandler.text));
					}
					else
					{
						_messageBus.Notify<CallSuccessEvent>(new CallSuccessEvent(call, webCall.downloadHandler.text));
					}
				}
				catch (Exception exception)
				{
					// Covers a reply that fails to parse and any exception in the success path. It
					// reports the raw reply text, then completes the call with result 0.
					_messageBus.Notify<CallClientErrorEvent>(new CallClientErrorEvent(call, exception, webCall.downloadHandler.text));
					call.result = 0;
					call.ProcessResult();
				}
			}
		}

		/// <summary>
		/// A result of 1 means success. Otherwise, the error codes listed here still count as no
		/// error: result 0 with ItemsNone gives false and leads to a CallSuccessEvent. Any other
		/// code counts as a server error.
		/// </summary>
		internal static bool IsServerReplyError(CallBase call)
		{
			if (call.result == 1)
				return false;
			
			switch ((ECallServerError)call.errorCode)
			{
				case ECallServerError.None:
				case ECallServerError.BuildingsNone:
				case ECallServerError.ItemsNone:
				case ECallServerError.SkillsNone:
				case ECallServerError.InventoryNone:
				case ECallServerError.CharacterNone:
				case ECallServerError.CombatLogNone:
				case ECallServerError.ClanNone:
				case ECallServerError.ZombiesRoomNone:
				case ECallServerError.ZombiesImprovementNone:
				case ECallServerError.ZombiesBattleNone:
				case ECallServerError.ZombiesSquadNone:
				case ECallServerError.ZombiesPveNone:
				case ECallServerError.KillshowCardsNone:
				
					return false;
			}

			return true;
		}
	}
}
