/*
 * Tests the credits scene, the end-of-game portal, Steam achievements and the language provider by
 * booting the engine and driving scene loads, simulated time and input. The constructor hooks the
 * engine log and registers a credits scene built in code, so any test that loads "Credits" gets
 * that layout. SceneRequest builds the load-request assets that the tests hand to portals and
 * controllers. WatchCredits subscribes to the controller's static started and ended events only
 * while a body runs and records them in order, so the assertions compare whole event sequences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Host;
using Prinetix.LionLocalization;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Event = AK.Wwise.Event;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The credits, the game's end, achievements (refused by Steam) and the Steam language provider.</summary>
    public class CreditsTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Serves as the catalog key, the load-request key and the active-scene name the tests wait
        /// for.
        /// </summary>
        private const string Credits = "Credits";
        /// <summary>
        /// Ordered "started"/"ended" entries written by WatchCredits; because the tests compare
        /// whole arrays, a repeated event shows up as an extra entry.
        /// </summary>
        private readonly List<string> events = new();
        /// <summary>
        /// Every logged line of any log type, which the achievement test searches for the
        /// achievement id.
        /// </summary>
        private readonly List<string> logs = new();

        public CreditsTests()
        {
            // EngineLoop.Logged is static, so Dispose must remove this handler or it would keep
            // adding to this instance from later tests.
            EngineLoop.Logged += OnLogged;
            // Scroll 1000 units of content through a 100-unit view from top to bottom in 4 s; escape skips.
            SceneCatalog.Register(Credits, _ =>
            {
                var root = new GameObject(Credits, typeof(RectTransform));
                var viewport = GameScenes.Child(root, "Viewport").AddComponent<RectTransform>();
                var content = GameScenes.Child(viewport.gameObject, "Content").AddComponent<RectTransform>();
                content.sizeDelta = new Vector2(100, 1000);
                var scroll = root.AddComponent<ScrollRect>();
                (scroll.viewport, scroll.content) = (viewport, content);
                // The auto-scroll starts at normalized position 1 and moves -0.25 per second, so
                // after 2 s it should be near 1 - 0.25 × 2 = 0.5.
                GameScenes.Add<AutoScroll>(root, ("scrollRect", scroll), ("velocity", -0.25f), ("initialPosition", 1f));
                // When the credits end, the controller loads the main-menu request; an
                // escape-bound button is its skip input.
                GameScenes.Add<CreditsController>(root, ("scrollRect", scroll), ("finishedLoadRequest", SceneRequest(GameScenes.MainMenu)),
                    ("skipAction", InputActionReference.Create(new InputAction("Skip", InputActionType.Button, "<Keyboard>/escape"))));
            });
        }

        /// <summary>
        /// Declaring IDisposable again and implementing it explicitly makes disposal reach this
        /// method first; it unhooks the log, then the base Dispose restarts the engine statics.
        /// </summary>
        void IDisposable.Dispose()
        {
            EngineLoop.Logged -= OnLogged;
            Dispose();
        }

        private void OnLogged(LogType type, string line) => logs.Add(line);

        [Fact]
        public void CreditsScrollToTheirEndThenLoadTheNextRequestWhileSubtitlesFade()
        {
            BootToMenu();
            // A hiding group apart from the per-line layout group (the host shares one group for both).
            var visual = Object.FindObjectOfType<SubtitleVisual>();
            // A CanvasGroup on a "Hide" child is set as the subtitle visual's HideCanvasGroup, so
            // the fade alpha is read from a group no layout code touches.
            var subtitles = GameScenes.Child(visual.gameObject, "Hide").AddComponent<CanvasGroup>();
            visual.SetField("HideCanvasGroup", subtitles);
            WatchCredits(() =>
            {
                SceneRequest(Credits).Load();
                Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == Credits, 5));
                EngineLoop.RunFor(2);
                var scroll = Object.FindObjectOfType<ScrollRect>();
                // The 0.4–0.6 window around the expected halfway position leaves room for frame
                // timing.
                Assert.InRange(scroll.verticalNormalizedPosition, 0.4f, 0.6f);
                // Mid-credits, the subtitle group is expected to be partly faded, neither fully
                // shown nor fully hidden.
                Assert.InRange(subtitles.alpha, 0.1f, 0.9f);
                Assert.Equal(new[] { "started" }, events);

                Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5));
                EngineLoop.RunFor(1.5f);
                Assert.Equal(new[] { "started", "ended" }, events);
                // 1.5 s after the menu is back, the subtitle group is expected at full alpha
                // again.
                Assert.Equal(1, subtitles.alpha);
            });
        }

        [Fact]
        public void SkippingEndsTheCreditsOnceHoweverOftenItIsPressed()
        {
            BootToMenu();
            WatchCredits(() =>
            {
                SceneRequest(Credits).Load();
                Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == Credits, 5));
                EngineLoop.RunFor(0.5f);
                // Two taps with one frame between them: the second lands while the first skip is
                // underway, yet the list must still hold a single "ended".
                InputDriver.Tap("<Keyboard>/escape");
                EngineLoop.Step();
                InputDriver.Tap("<Keyboard>/escape");
                Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5));
                EngineLoop.RunFor(4);
                Assert.Equal(new[] { "started", "ended" }, events);
            });
        }

        [Fact]
        public void TheLastPortalMarksTheGameFinishedAndFadesThroughTheEndColour()
        {
            var gameEnd = GameScenes.Asset<TransitionIdentifier>("GameEnd");
            LoadLevel(() =>
            {
                // The portal is pointed at the credits with the GameEnd transition in place of its
                // usual request, and a GameFinishedSetter watches it.
                var portal = Object.FindObjectOfType<LevelEndPortal>().SetField("loadRequest", SceneRequest(Credits, gameEnd));
                GameScenes.Add<GameFinishedSetter>(new GameObject("GameFinishedSetter"), ("portal", portal));
            });
            var manager = Object.FindObjectOfType<TransitionManager>();
            var fade = GameScenes.Child(manager.gameObject, "GameEndTransition");
            var image = fade.AddComponent<Image>();
            GameScenes.Add<GameEndTransition>(fade, ("identifier", gameEnd), ("canvasGroup", fade.AddComponent<CanvasGroup>()), ("image", image),
                ("curve", AnimationCurve.Linear(0, 0, 1, 1)), ("duration", 2f), ("endColor", Color.black));
            // The list is re-read from the children so that it contains the fade added just above.
            manager.SetField("transitions", manager.GetComponentsInChildren<Transition>());

            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(() => SaveFile.Current.GameFinished, 5));
            // A fresh SaveFile loading from disk shows the flag was written to the file, not only
            // set on SaveFile.Current.
            var saved = ScriptableObject.CreateInstance<SaveFile>();
            Assert.True(saved.Load() && saved.GameFinished);
            // The portal's own request replaces the advance to the next level: no progress is saved.
            Assert.Equal(0, saved.CurrentLevelIndex);
            EngineLoop.RunFor(1);
            // After 1 s of the 2 s linear curve, the colour is expected halfway from the Image's
            // default white to black, so red is near 0.5.
            Assert.InRange(image.color.r, 0.4f, 0.6f);
            Assert.Equal(1, fade.GetComponent<CanvasGroup>().alpha);

            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == Credits, 5));
            // Once the credits are active, the played level's scene (Levels[1], opened by
            // LoadLevel) is no longer loaded.
            Assert.False(SceneManager.GetSceneByName(GameScenes.Levels[1]).IsValid());
            Assert.Equal(Color.black, image.color);
        }

        [Fact]
        public void AnAchievementMeetsTheSteamCheckWhichQuitsTheGameAndStoresNothing()
        {
            LoadLevel();
            // Bootstrap filters plain logs; an unlock request would be logged.
            Debug.unityLogger.filterLogType = LogType.Log;
            var achievement = GameScenes.Asset<AchievementAsset>("ACH_SPAWN").SetField("identifier", "ACH_SPAWN");
            GameScenes.Add<AchievementTrigger>(new GameObject("AchievementTrigger"), ("achievement", achievement));
            EngineLoop.RunFor(1);

            // Steam refuses here: a quit is requested, exactly one SteamManager exists but is not
            // initialized, and no log line names the achievement.
            Assert.True(EngineLoop.QuitRequested);
            Assert.Single(Object.FindObjectsOfType<SteamManager>());
            Assert.False(SteamManager.Initialized);
            Assert.DoesNotContain(logs, line => line.Contains("ACH_SPAWN"));
        }

        [Fact]
        public void APortalEnteredEmptyHandedWithNoVoiceLinePlayingUnlocksNothing()
        {
            LoadLevel(() => PortalAchievements("Play_VO_Interrupted"));
            InputDriver.Press("<Keyboard>/w");
            // With nothing carried and no voice line playing, the level simply advances to index
            // 2, and no SteamManager is ever created.
            Assert.True(EngineLoop.RunUntil(() => LevelManager.CurrentLevelIndex == 2, 5));
            Assert.False(EngineLoop.QuitRequested);
            Assert.Null(Object.FindObjectOfType<SteamManager>());
            Assert.DoesNotContain(AkSoundEngine.Posted, posted => posted.EventName == "Play_VO_Interrupted");
        }

        [Fact]
        public void EnteringThePortalDuringAVoiceLineInterruptsItAndMeetsTheSteamCheck()
        {
            LoadLevel(() => PortalAchievements("Play_VO_Interrupted"));
            // A 30 s voice line is still playing when the player reaches the portal during the 5 s
            // run.
            AkSoundEngine.SetEventLength("Play_VO_Long", 30);
            VoiceOverPlayer.Play(new Event("Play_VO_Long"));
            InputDriver.Press("<Keyboard>/w");
            EngineLoop.RunFor(5);

            Assert.True(EngineLoop.QuitRequested);
            Assert.Contains(AkSoundEngine.Posted, posted => posted.EventName == "Play_VO_Interrupted");
            Assert.False(SteamManager.Initialized);
        }

        [Fact]
        public void TheLanguageIsTheSystemsWhileSteamRefuses()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                // While Steam refuses, the provider's language follows the system UI culture, so
                // de-DE gives "de".
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Localization.UseLanguageProvider(GameScenes.Asset<SteamworksLanguageProvider>("Steamworks"));
                Assert.Equal("de", Localization.CurrentLanguage);
                Assert.True(EngineLoop.QuitRequested);
                Assert.False(SteamManager.Initialized);
            }
            finally
            {
                // This is restored in finally so that a failed assertion cannot leave German as
                // the UI culture for later tests.
                CultureInfo.CurrentUICulture = culture;
            }
        }

        /// <summary>The portal's own achievements and a voice-over interruption on it.</summary>
        private static void PortalAchievements(string interruption)
        {
            var portal = Object.FindObjectOfType<LevelEndPortal>()
                .SetField("portableAchievement", GameScenes.Asset<AchievementAsset>("ACH_CARRY"));
            GameScenes.Add<VoiceOverInterruption>(new GameObject("VoiceOverInterruption"), ("portal", portal),
                ("achievement", GameScenes.Asset<AchievementAsset>("ACH_INTERRUPT")), ("voiceOverEvent", new Event(interruption)));
        }

        private void WatchCredits(Action body)
        {
            // The handlers are kept in locals so that the same delegate instances can be removed
            // in finally.
            Action started = () => events.Add("started"), ended = () => events.Add("ended");
            CreditsController.CreditsStarted += started;
            CreditsController.CreditsEnded += ended;
            try
            {
                body();
            }
            finally
            {
                CreditsController.CreditsStarted -= started;
                CreditsController.CreditsEnded -= ended;
            }
        }

        /// <summary>
        /// Builds a load-request asset for a key, points its scene at an addressable reference with
        /// the same key, and sets the transition override, which stays null unless a transition is
        /// given.
        /// </summary>
        private static SingleSceneLoadRequestAsset SceneRequest(string key, TransitionIdentifier transition = null) =>
            GameScenes.Asset<SingleSceneLoadRequestAsset>(key).SetField("scene", new AssetReference(key)).SetField("transitionOverride", transition);
    }
}
