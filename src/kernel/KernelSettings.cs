/*
 * Holds the scene list and startup options that Kernel reads, as an asset created from the
 * editor's asset menu. Scene lookups scan scenes in order and return the first match.
 * forcedLanguage, forceTimeElapsed and autoStartTasks return fixed values rather than serialized
 * ones.
 */
using zaltanix.corebase;
using DoozyUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
	[CreateAssetMenu( fileName = "KernelSettings", menuName = "Zaltanix/Kernel Settings" )]
	public class KernelSettings : ScriptableObject
	{
		public enum LANGUAGE_CODE
		{
			DISABLED = 0,
			ES = 1,
			EN = 2,
			DE = 3,
			PT = 4,
			RU = 5,
			IT = 6,
			FR = 7,
			ZH = 8,
			ZH_TW = 9,
			JA = 10
		}

		public SceneModel[] scenes;
		public int initialSceneId;

		public string defaultLoadingScreenName;

		public LANGUAGE_CODE forcedLanguage
		{
			get
			{
				return LANGUAGE_CODE.DISABLED;
			}
		}

		public int forceTimeElapsed
		{
			get
			{
				return 0;
			}
		}

		public float maxMinimizedDuration = 60;
		public float maxInactivityDuration = 60;

		[SerializeField]
		private bool _blockCallOnInvalidSession = true;

		public bool BlockCallOnInvalidSession
		{
			get { return this._blockCallOnInvalidSession; }
		}

		/// <summary>
		/// Returns null when no scene has the id; Kernel.EnterScene checks for that before using
		/// the result.
		/// </summary>
		public SceneModel GetSceneById( int id )
		{
			for ( int i = 0; i < scenes.Length; i++ )
			{
				SceneModel scene = scenes[i];
				if ( scene.id == id )
				{
					return scene;
				}
			}
			return null;
		}

		public SceneModel GetSceneByName( string sceneName )
		{
			for ( int i = 0; i < scenes.Length; i++ )
			{
				SceneModel scene = scenes[i];
				if ( scene.sceneName == sceneName )
				{
					return scene;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to 0 when no scene has the id.
		/// </summary>
		public int GetSceneIndexById( int id )
		{
			for ( int i = 0; i < scenes.Length; i++ )
			{
				if ( scenes[i].id == id )
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Resolved again on every read: it searches UIManager for elements named
		/// defaultLoadingScreenName and returns the first one carrying a LoadingScreen component,
		/// or null.
		/// </summary>
		public LoadingScreen defaultLoadingScreen
		{
			get
			{
				List<UIElement> loadingElements = UIManager.GetUiElements( this.defaultLoadingScreenName );
				if ( loadingElements != null )
				{
					for ( int i = 0; i < loadingElements.Count; i++ )
					{
						LoadingScreen loadingScreen = loadingElements[i].GetComponent<LoadingScreen>();
						if ( loadingScreen != null )
						{
							return loadingScreen;
						}
					}
				}

				return null;
			}
		}


		public bool autoStartTasks
		{
			get
			{
				return true;
			}
		}
	}
}
