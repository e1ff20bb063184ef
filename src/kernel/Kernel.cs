/*
 * Runs scene changes and startup for a Unity game whose dependencies come from Zenject. On
 * injection it keeps one instance and records the model of the already active scene from the
 * settings asset. It then boots the task manager and enters that scene's controller. Scene
 * requests go through EnterScene: additive scenes without a controller name just load. Others run
 * one exit-and-enter coroutine that shows a loading screen, exits the old controller, hides menus,
 * loads the new scene and enters its controller. The two scene flags and the stored coroutine
 * handles keep transitions from overlapping.
 */
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using zaltanix.ui;
using DoozyUI;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace zaltanix.kernel
{
	using UnityEngine;
	using UnityEngine.Profiling;
	using UnityEngine.SceneManagement;

	public class Kernel : MonoBehaviour
	{
		// Singleton of the Kernel, to get a reference in Zenject's context
		protected static Kernel instance { get; set; }

		/// <summary>
		/// Zenject calls this after filling the injected fields, so settings is already set here
		/// although it is declared further down.
		/// </summary>
		[Zenject.Inject]
		private void OnInject()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// Requests a temporary allocator ten times its current size, so a size of N becomes
			// 10N.
			Profiler.SetTempAllocatorRequestedSize( Profiler.GetTempAllocatorSize() * 10 );

			// A second Kernel destroys its own GameObject and returns before touching currentScene
			// or starting tasks, so the first instance's state stays in charge.
			if ( instance != null && instance != this )
			{
				Debug.Log( "Duplicated Kernel instance removed." );
				GameObject.DestroyImmediate( this.gameObject );
				return;
			}
			else
			{
				instance = this;
			}

			//Gets the current scene and sets the model.
			Scene currentScene = SceneManager.GetActiveScene();
			string currentSceneName = currentScene.name;
			// Null when the active scene's name matches no entry in settings.scenes; the warning
			// below reports it, but startup still goes on.
			SceneModel initialSceneModel = settings.GetSceneByName( currentSceneName );
			this.currentScene = initialSceneModel;

			if ( this.currentScene == null )
			{
				Debug.LogWarning( "The initial scene isn't defined in KernelSettings. Add it to fix the error." );
			}

			// autoStartTasks always returns true in KernelSettings, so each Kernel that survives
			// the duplicate check starts the boot here.
			if ( settings.autoStartTasks )
			{
				this.StartTasks();
			}
		}

		[HideInInspector]
		[Zenject.Inject]
		public KernelSettings settings;

		[Zenject.Inject( Id = "localplayer" )]
		public UserModel player;

		[Inject]
		public IGameStaticModel gameData;

		[Inject]
		private MenuController _menuController;

		public SceneModel currentScene { get; private set; }
		public SceneModel previousScene { get; private set; }

		/// <summary>
		/// changingMainScene stays true for the whole transition, while enterMainSceneLocked is
		/// cleared once the scene has loaded, before the new controller is entered.
		/// </summary>
		public bool changingMainScene { get; private set; }
		public bool enterMainSceneLocked { get; private set; }


		public TaskManager tasks;

		/// <summary>
		/// Looks the id up with settings.GetSceneById; an unknown id only logs an error and starts
		/// nothing.
		/// </summary>
		public void EnterScene(int sceneId, LoadingScreen loadingScreen = null)
		{
			SceneModel sceneModel = settings.GetSceneById(sceneId);

			if ( sceneModel != null )
			{
				this.EnterScene(sceneModel, loadingScreen);
			}
			else
			{
				Debug.LogError("The scene doesn't exist, id: " + sceneId);
			}
		}

		public void EnterScene(SceneModel newScene, LoadingScreen loadingScreen = null)
		{
			//If it isn't a controlled scene its loaded directly.
			if ( string.IsNullOrEmpty( newScene.sceneControllerName ) && newScene.isAdditive )
			{
				this.StartCoroutine( this.EnterSecondaryScene( newScene ) );
				return;
			}

			// Requests that arrive while a scene is still loading are dropped, not queued.
			if (enterMainSceneLocked)
			{
				Debug.LogError("EnterScene ignored, already changing scene");
				return;
			}

			// Past the lock, an earlier transition can only be in its controller-enter or hide
			// phase; it is stopped so that one coroutine at a time changes scenes.
			if ( this._exitAndEnterSceneCoroutine != null )
			{
				this.StopCoroutine( this._exitAndEnterSceneCoroutine );
				this._exitAndEnterSceneCoroutine = null;
			}

			_exitAndEnterSceneCoroutine = this.StartCoroutine(this.ExitAndEnterMainScene(newScene, loadingScreen));
		}

		/// <summary>
		/// Re-enters previousScene. If a transition is running, it is stopped and both flags are
		/// cleared first, because the lock would otherwise make EnterScene ignore the call.
		/// </summary>
		public void RestartScene()
		{
			if ( this.changingMainScene )
			{
				if ( this._exitAndEnterSceneCoroutine != null )
				{
					this.StopCoroutine( this._exitAndEnterSceneCoroutine );
					this._exitAndEnterSceneCoroutine = null;
				}

				this.changingMainScene = false;
				this.enterMainSceneLocked = false;
				this.EnterScene( this.previousScene, null );
			}
			else
			{
				this.EnterScene( this.previousScene, null );
			}
		}

		private Coroutine _exitAndEnterSceneCoroutine;
		private Coroutine _startTasksAndWaitCoroutine;
		/// <summary>
		/// Set by MarksLoadingScreenAsShown, polled by the transition while its loading screen
		/// appears, and cleared when the transition ends.
		/// </summary>
		private bool _isLoadingScreenShown = false;

		/// <summary>
		/// After showing a loading screen the transition waits on this flag, so the scene change
		/// does not proceed until something calls this.
		/// </summary>
		public void MarksLoadingScreenAsShown()
		{
			this._isLoadingScreenShown = true;
		}

		private IEnumerator ExitAndEnterMainScene(SceneModel newScene, LoadingScreen loadingScreen)
		{
			this.changingMainScene = true;
			this.enterMainSceneLocked = true;
			// currentScene switches to the target before anything loads, so code reading it
			// mid-transition already sees the new scene.
			this.previousScene = this.currentScene;
			this.currentScene.loadProgress = 0;
			this.currentScene = newScene;
			UIElement loadingElement = null;

			// Leaving the initial scene skips the menu cleanup below, and entering it skips the
			// controller's EnterAndWait.
			bool previousSceneIsInitial = this.previousScene.id == settings.initialSceneId;

			//Uses a custom loading screen if it's showing main scenes.
			if ( loadingScreen == null && !previousSceneIsInitial && newScene.id != settings.initialSceneId )
			{
				loadingScreen = this.settings.defaultLoadingScreen;
			}

			//Shows the loading screen.
			if ( loadingScreen != null )
			{
				loadingElement = loadingScreen.GetComponent<UIElement>();
				loadingElement.startHidden = false;
				loadingElement.gameObject.SetActive( true ); //It'a always worth having it there.
				loadingElement.Show( false );

				while ( !this._isLoadingScreenShown )
				{
					yield return null;
				}
			}

			SceneController previousSceneController = this.previousScene.sceneController;

			if ( previousSceneController != null )
			{
				//Waits until the scene is cleared.
				yield return previousSceneController.ExitAndWait();
			}

			if ( !previousSceneIsInitial )
			{
				//Hides all the animations of the menus.
				string mustKeepUiElementsName = null;
				// A loading screen with its own loadingMenu keeps that menu open by closing only
				// popups; otherwise every menu is closed at once.
				if ( loadingScreen != null && loadingScreen.loadingMenu != null )
				{
					mustKeepUiElementsName = loadingScreen.loadingMenu.name;
					this._menuController.CloseAllPopupsNow();
				}
				else
				{
					this._menuController.CloseAllNow();
				}

				List<string> visibleNames = UIManager.GetVisibleUIElementElementNames();
				if ( visibleNames != null )
				{
					string currentLoadingUiName = null;
					if ( loadingScreen != null )
					{
						currentLoadingUiName = loadingScreen.name;
					}

					for ( int i = 0; i < visibleNames.Count; i++ )
					{
						string name = visibleNames[i];

						// If the element wasn't moved to the context and should be kept, ignores it.
						if ( name != currentLoadingUiName && name != mustKeepUiElementsName )
						{
							UIManager.HideUiElement( name, true, true );
						}
					}
				}

				UIManager.ClearNavigationHistory();
			}

			Resources.UnloadUnusedAssets();
			GC.Collect();

			Scene targetScene = SceneManager.GetSceneByName( newScene.sceneName );

			// A scene that is already loaded is not loaded again, and its progress is not
			// reported.
			if ( !targetScene.isLoaded )
			{
				if ( loadingScreen != null )
				{
					// The load runs as its own coroutine while this loop forwards
					// newScene.loadProgress to the loading screen each frame; the loop ends only
					// when loadProgress reaches 1.
					this.StartCoroutine( SceneLoad.LoadScene( newScene ) );
					while ( newScene.loadProgress < 1 )
					{
						loadingScreen.SetProgress( newScene.loadProgress );
						yield return null;
					}

					loadingScreen.SetProgress( 1 );
				}
				else
				{
					yield return this.StartCoroutine( SceneLoad.LoadScene( newScene ) );
				}

			}

			this.enterMainSceneLocked = false;

			if ( newScene.id != settings.initialSceneId )
			{
				SceneController sceneController = newScene.sceneController;

				//Fires the Controller Enter Method
				if ( sceneController != null )
				{
					yield return sceneController.EnterAndWait();
				}
			}

			//Hides the loading screen.
			if ( loadingElement != null )
			{
				loadingElement.Hide( false );
			}

			// Cleared so the next transition waits again for its own loading screen.
			this._isLoadingScreenShown = false;

			newScene.loadProgress = 0;
			this.changingMainScene = false;
		}

		/// <summary>
		/// Loads the scene without touching the transition flags, menus or controllers.
		/// </summary>
		private IEnumerator EnterSecondaryScene(SceneModel newScene)
		{
			yield return SceneLoad.LoadScene(newScene);
		}

		/// <summary>
		/// Starts the task manager, polls bootCompleted once per frame, then calls Enter on the
		/// current scene's controller. A missing model or controller only logs, and an exception
		/// from Enter is logged rather than raised.
		/// </summary>
		private IEnumerator StartTasksAndWait()
		{
			tasks.StartTasks();
			while ( !tasks.bootCompleted )
			{
				yield return null;
			}

			try
			{

				if ( currentScene == null )
				{
					Debug.LogError( "Missing reference to the current scene model in kernel" );
					yield break;
				}

				if ( currentScene.sceneController == null )
				{
					Debug.LogError( "Missing reference to the Scene Controller in the scene model named " + currentScene.sceneName );
					yield break;
				}

				// Enter the first scene
				currentScene.sceneController.Enter();
			}
			catch ( Exception e )
			{
				Debug.LogError( "Unable to enter current scene from kernel with error:\n" + e.Message + "\n" + e.StackTrace );
			}
		}

		/// <summary>
		/// Keeps the handle so StopTasks can end the boot wait; a second call replaces the stored
		/// handle.
		/// </summary>
		public void StartTasks()
		{
			this._startTasksAndWaitCoroutine = StartCoroutine( this.StartTasksAndWait() );
		}

		/// <summary>
		/// Stops the boot wait, the task manager and the current scene controller's tasks, each
		/// only if it is present.
		/// </summary>
		public void StopTasks()
		{
			if ( this._startTasksAndWaitCoroutine != null )
			{
				this.StopCoroutine( this._startTasksAndWaitCoroutine );
				this._startTasksAndWaitCoroutine = null;
			}

			if ( this.tasks != null )
			{
				this.tasks.StopTasks();
			}

			if ( this.currentScene != null && this.currentScene.sceneController != null )
			{
				this.currentScene.sceneController.StopTasks();
			}
		}
	}
}
