using System;
using System.Text;
using AOT;
using Steamworks;
using UnityEngine;

namespace Prinetix.Swaperoo {
	[DisallowMultipleComponent]
	public class SteamManager : MonoBehaviour {
        /// <summary>
        /// The overall initialization process.
        /// Is called within an awake method to ensure steam api is running as early as possible.
        /// </summary>
        public static event Action InitializationSuccessful;

		/// <summary>
		/// Public property. Tells if the steam API initialized properly
		/// </summary>
		public static bool Initialized {
			get { return Instance.initialized; }
		}

		protected static Callback<GameOverlayActivated_t> GameOverlayActivated;

        protected static bool EverInitialized;

		protected static SteamManager instance;
		protected static SteamManager Instance {
			get {
				if (instance == null) {
					return new GameObject("SteamManager").AddComponent<SteamManager>();
				} else {
					return instance;
				}
			}
		}

		protected bool initialized;

		protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

		[AOT.MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
		protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
			Debug.LogWarning(pchDebugText);
		}

		#if UNITY_2019_3_OR_NEWER
        // In case of disabled Domain Reload, reset static members before entering Play Mode.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void InitOnPlayMode() {
            EverInitialized = false;
            instance = null;
        }
        #endif
		protected virtual void Awake() {
			// only execute the steam api on the steam platform
			if (PlatformAbstraction.Platform != PlatformAbstraction.PlatformName.Steam) {
				Destroy(gameObject);
				return;
            }
			
			if (instance != null) {
				Destroy(gameObject);
				return;
			}

			instance = this;
			
            if (EverInitialized) {
                throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
			}

			// Initialize Steamworks.NET. If this fails, we don't want to initialize the rest of Steamworks.NET.
			if (!Packsize.Test()) {
				Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
			}

			if (!DllCheck.Test()) {
				Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
			}

			try {
				// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
				// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.

				// Once you get a Steam AppID assigned by Valve, you need to replace AppId_t.Invalid with it and
				// remove steam_appid.txt from the game depot. eg: "(AppId_t)480" or "new AppId_t(480)".
				// See the Valve documentation for more information: https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
				if (SteamAPI.RestartAppIfNecessary((AppId_t)480u)) {
					Application.Quit();
					return;
				}
			}
			catch (DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
				Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

				Application.Quit();
				return;
			}

			// Initializes the Steamworks API.
			// If this returns false then this indicates one of the following conditions:
			// [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
			// [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else.
			// [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
			// [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
			// [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
			// Valve's documentation for this is located here:
			// https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
			initialized = SteamAPI.Init();
            
			if (!initialized) {
				Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

				return;
            }
			InitializationSuccessful?.Invoke();
            
			EverInitialized = true;
		}

		// OnEnable is called when the SteamManager Object is set to active.
		protected virtual void OnEnable() {
			// Ensure that our instance is set to the currently active Instance, even after assembly reloads in the editor.
			if (instance == null) {
				instance = this;
			}

			if (!initialized) {
				return;
			}

			if (m_SteamAPIWarningMessageHook == null) {
				// Set up our callback to receive warning messages from Steam.
				// You must launch with "-debug_steamapi" in the launch args to receive warnings.
				m_SteamAPIWarningMessageHook = SteamAPIDebugTextHook;
				SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
			}

			GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
		}


		protected virtual void OnDestroy() {
			// making sure the static instance is still garbage collected, when this object is destroyed
			if (instance != this) {
				return;
			}
			
			instance = null;
			
			if (!initialized) {
				return;
			}
			InitializationSuccessful = null;

			SteamAPI.Shutdown();
		}

		protected virtual void Update() {
			if (!initialized) {
				return;
			}

            // Run Steam client callbacks
			SteamAPI.RunCallbacks();
		}
		
		protected void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
			if (pCallback.m_bActive != 0) {
				var inGameMenuTrigger = FindObjectOfType<InGameMenuTrigger>();
				if (inGameMenuTrigger)
					inGameMenuTrigger.RequestOpenInGameMenu();
				Debug.Log("Steam Overlay has been activated");
			} else {
				Debug.Log("Steam Overlay has been closed");
			}
		}
    }
}
