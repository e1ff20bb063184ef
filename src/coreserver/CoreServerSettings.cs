/*
 * Holds the server connection settings as a Unity asset created from the editor's create menu. It
 * picks the server base URL from an enum-keyed table, using the debug selection in the editor or
 * in debug builds and the production selection otherwise. It also exposes the session string and a
 * server hash that is decrypted on first read and cached. AvoidSocialLinking honours its
 * serialized flag only in debug builds.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using zaltanix.security;
using UnityEngine;

namespace zaltanix.coreserver
{
	[CreateAssetMenu(fileName = "CoreServerSettings", menuName = "Zaltanix/Core Server Settings")]
	public class CoreServerSettings : ScriptableObject
	{
		/// <summary>
		/// Keys into serverList. Every member has an entry there, so any value chosen in the
		/// inspector resolves to a URL.
		/// </summary>
		public enum eSelectedServer
		{
			local,
			local_master,
			development,
			development_park,
			production_park,
			productionzombies,
			productionrings,
			localhost_salva,
			localhost_adrian,
			localhost_juanan,
			localhost_pablo,
			adrian,
			juanan,
			pablo
		}
		/// <summary>
		/// Read by serverURL in the editor and in debug builds.
		/// </summary>
		[SerializeField]
		protected eSelectedServer _selectedServer;
		/// <summary>
		/// Read by serverURL in all other builds.
		/// </summary>
		[SerializeField]
		protected eSelectedServer _productionServer;

		[SerializeField]
		protected string _S3BucketURL = "http://assets-bucket.example/";

		/// <summary>
		/// The script name that serverURL inserts between the server base and ".php/".
		/// </summary>
		[SerializeField]
		protected string _entryPoint = "index";

		//DO NOT CHANGE THIS. CHECK _serverHash PROPERTY
		[SerializeField]
		protected string _serverHash = "";

		[SerializeField]
		private bool _forceLoadFromLogin;

		[SerializeField]
		private bool _isCoreDebug;

		[SerializeField]
		private bool _forceUserId;

		[SerializeField]
		private bool _forceRegister;

		[SerializeField]
		private bool _avoidSocialLinking;

		/// <summary>
		/// Not marked SerializeField, so Unity keeps this value only at runtime and does not store
		/// it in the asset.
		/// </summary>
		protected string _session = "";
		/// <summary>
		/// Cache for serverHash. hashAlreadyDecrypted guards it, so decryption runs once until
		/// ClearDecryptedData resets the flag.
		/// </summary>
		protected ObscuredString _decryptedServerHash = "";
		protected bool hashAlreadyDecrypted = false;

		[SerializeField]
		private string _userId ="FAKE-ID";

		/// <summary>
		/// Makes the next serverHash read decrypt again from the serialized value.
		/// </summary>
		internal void ClearDecryptedData()
		{
			hashAlreadyDecrypted = false;
		}

		public bool ForceUserId
		{
			get
			{
				return false;
			}
		}

		public bool ForceRegister
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Release builds always get false; the serialized flag counts only when Debug.isDebugBuild
		/// is true.
		/// </summary>
		public bool AvoidSocialLinking
		{
			get
			{
				return Debug.isDebugBuild && _avoidSocialLinking;
			}
		}
		
		public string UserId
		{
			get
			{
				return _userId;
			}
		}

		
		public string session
		{
			set
			{
				_session = value;
			}
			get
			{
				return _session;
			}
		}

		/// <summary>
		/// Builds the base URL, then the entry point, then ".php/". With the default entry point,
		/// the path ends in "index.php/", and WebCallJsonEngine appends each call's command to it.
		/// </summary>
		public string serverURL
		{
			get
			{
				if (Application.isEditor || Debug.isDebugBuild)
				{
					return serverList[_selectedServer] + _entryPoint + ".php/";
				}
				return serverList[_productionServer] + _entryPoint + ".php/";
			}
		}

		public string EntryPoint
		{
			get
			{
				return _entryPoint;
			}
		}

		public ObscuredString serverHash
		{
			get
			{
				// Decrypts only when nothing is cached yet and the stored value is non-empty;
				// otherwise the cached value is returned unchanged.
				if (!hashAlreadyDecrypted && _serverHash.Length > 0)
				{
					_decryptedServerHash = StringCipher.Decrypt(_serverHash, "SERVER_HASH_CIPHER_PASSWORD_PLACEHOLDER");
					hashAlreadyDecrypted = true;
				}

				return _decryptedServerHash;
			}
		}

		public bool forceLoadFromLogin{ get{ return false; } }
		public bool isCoreDebug{ get{ return _isCoreDebug; } }
		public string S3URL{ get{ return _S3BucketURL; } }

		/// <summary>
		/// Maps each server choice to a base URL ending in a slash, which serverURL then extends.
		/// </summary>
		protected System.Collections.Generic.Dictionary<eSelectedServer, string> serverList = new System.Collections.Generic.Dictionary<eSelectedServer, string>
		{
			{ eSelectedServer.local,				"http://172.31.56.32/~devuser/game-server/" },
			{ eSelectedServer.local_master,			"http://172.31.56.32/~devuser/game-server-master/" },
			{ eSelectedServer.localhost_salva,		"http://localhost/Projects/game-server/" },
			{ eSelectedServer.localhost_adrian,		"http://localhost/game-server/" },
			{ eSelectedServer.localhost_juanan,		"http://localhost/game-server/" },
			{ eSelectedServer.localhost_pablo,		"http://localhost/game-server/" },
			{ eSelectedServer.adrian,				"http://172.31.56.59/game-server/" },
			{ eSelectedServer.juanan,				"http://172.31.56.49/game-server/" },
			{ eSelectedServer.pablo,				"http://172.31.56.87/game-server/" },
			{ eSelectedServer.development,			"https://dev-server.example/" },
			{ eSelectedServer.development_park,		"http://staging-a.example/" },
			{ eSelectedServer.production_park,		"https://prod-a.example/" },
			{ eSelectedServer.productionzombies,	"https://prod-b.example/" },
			{ eSelectedServer.productionrings,		"https://prod-c.example/" },
		};
	}
}
