/*
 * Tests voice-over playback, subtitles and tutorial prompts in booted scenes. Each test instance
 * subscribes to VoiceOverPlayer's static events in its constructor. It records every played line
 * name and every stop with Time.time in log, and every reported play position in positions, then
 * unsubscribes on dispose. Helpers build level event sequences from child objects in order,
 * voice-over events with delays, tutorial pop-ups and their actions. AkSoundEngine.SetEventLength
 * fixes how long each named line plays, so timings can be checked in seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Prinetix.LionLocalization;
using Prinetix.MangoMenus;
using Prinetix.Swaperoo;
using SubtitlesParser.Classes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;
using Event = AK.Wwise.Event;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class VoiceOverTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Each entry is a line's name when it starts or "stopped" when a line ends, paired with
        /// Time.time. TimeOf reads them back.
        /// </summary>
        private readonly List<(string what, float time)> log = new();
        /// <summary>
        /// Values come from PlayPositionChanged, and while 2-second lines play they reach at least
        /// 1900.
        /// </summary>
        private readonly List<int> positions = new();

        /// <summary>
        /// The events are static, so each test instance hooks its own handlers here and must remove
        /// them on dispose.
        /// </summary>
        public VoiceOverTests()
        {
            VoiceOverPlayer.VoiceOverPlayed += OnPlayed;
            VoiceOverPlayer.VoiceOverStopped += OnStopped;
            VoiceOverPlayer.PlayPositionChanged += positions.Add;
        }

        /// <summary>
        /// Unhooking first keeps later tests from logging into this instance's lists. The
        /// unqualified Dispose call then reaches EngineTest's method, since this implementation is
        /// explicit.
        /// </summary>
        void IDisposable.Dispose()
        {
            VoiceOverPlayer.VoiceOverPlayed -= OnPlayed;
            VoiceOverPlayer.VoiceOverStopped -= OnStopped;
            VoiceOverPlayer.PlayPositionChanged -= positions.Add;
            Dispose();
        }

        private void OnPlayed(string name) => log.Add((name, Time.time));

        private void OnStopped() => log.Add(("stopped", Time.time));

        /// <summary>A level event sequence holding the given events in order.</summary>
        private static GameObject Sequence<T>(params GameObject[] events) where T : LevelEventSequence
        {
            var sequence = new GameObject("Sequence");
            sequence.AddComponent<T>();
            foreach (var levelEvent in events)
                levelEvent.transform.SetParent(sequence.transform);
            return sequence;
        }

        /// <summary>
        /// The event is named after the game object, so log entries carry the given name. before
        /// and after are delays in seconds, and wait makes the sequence hold until the line ends.
        /// </summary>
        private static GameObject VoiceEvent(string name, float before = 0, bool wait = false, float after = 0) =>
            GameScenes.Add<LevelEvent_VoiceOver>(new GameObject(name), ("voiceOverEvent", new Event(name)),
                ("delayBefore", before), ("waitForVoiceOver", wait), ("delayAfter", after)).gameObject;

        /// <summary>
        /// occurrence picks the nth entry with that name, and ElementAt throws if there are fewer.
        /// </summary>
        private float TimeOf(string what, int occurrence = 0) => log.Where(e => e.what == what).ElementAt(occurrence).time;

        private static GameObject Box(string name, Vector3 position, bool trigger = false)
        {
            var box = new GameObject(name);
            box.transform.position = position;
            var collider = box.AddComponent<BoxCollider>();
            collider.isTrigger = trigger;
            return box;
        }

        [Fact]
        public void LevelVoiceOversPlayInTurnWithTheirDelaysAndReportTheirPosition()
        {
            // Timeline: VO_Intro waits 1 s, then plays 2 s until its stop. 1 s later VO_Next
            // starts, and 0.5 s after that VO_Last interrupts it and stops after its own 1 s.
            AkSoundEngine.SetEventLength("VO_Intro", 2);
            AkSoundEngine.SetEventLength("VO_Next", 2);
            AkSoundEngine.SetEventLength("VO_Last", 1);
            LoadLevel(() => Sequence<LevelEventSequence>(VoiceEvent("VO_Intro", 1, true, 1), VoiceEvent("VO_Next", after: 0.5f), VoiceEvent("VO_Last")));

            Assert.True(EngineLoop.RunUntil(() => log.Count == 5, 10));
            // VO_Last cuts VO_Next off: a replaced line reports no stop of its own.
            Assert.Equal(new[] { "VO_Intro", "stopped", "VO_Next", "VO_Last", "stopped" }, log.Select(e => e.what));
            Assert.InRange(TimeOf("stopped") - TimeOf("VO_Intro"), 1.95, 2.1);
            Assert.InRange(TimeOf("VO_Next") - TimeOf("stopped"), 0.95, 1.15);
            Assert.InRange(TimeOf("VO_Last") - TimeOf("VO_Next"), 0.45, 0.6);
            Assert.InRange(TimeOf("stopped", 1) - TimeOf("VO_Last"), 0.95, 1.1);
            Assert.False(AkSoundEngine.Posted.Single(p => p.EventName == "VO_Next").IsPlaying);
            // Positions are reported many times per line and reach the end of a 2-second line.
            Assert.True(positions.Count > 100 && positions.Max() >= 1900);
            Assert.False(VoiceOverPlayer.IsPlaying);
        }

        [Fact]
        public void StopEndsTheLineOnceAndInvalidLinesAreIgnored()
        {
            AkSoundEngine.SetEventLength("VO_Long", 30);
            GameObject stopper = null;
            LoadLevel(() => stopper = GameScenes.Add<VoiceOverStopper>(GameScenes.Inactive("Stopper")).gameObject);
            VoiceOverPlayer.Play(new Event("VO_Long"));
            // A default Event is ignored, leaving VO_Long playing.
            VoiceOverPlayer.Play(new Event());
            EngineLoop.RunFor(1);
            Assert.True(VoiceOverPlayer.IsPlaying);

            stopper.SetActive(true);
            // Activating the stopper ends the line within one frame, and the extra Stop afterwards
            // adds no second stop to the log.
            EngineLoop.Step();
            Assert.False(VoiceOverPlayer.IsPlaying);
            VoiceOverPlayer.Stop();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(new[] { "VO_Long", "stopped" }, log.Select(e => e.what));
            Assert.Empty(AkSoundEngine.Playing);

            // A line never carries over into the next level.
            VoiceOverPlayer.Play(new Event("VO_Long"));
            // Loading another level ends the line and logs its stop, the second stop in this test.
            LevelManager.LoadLevel(2);
            Assert.True(EngineLoop.RunUntil(() => !VoiceOverPlayer.IsPlaying, 10));
            Assert.Equal(2, log.Count(e => e.what == "stopped"));
        }

        [Fact]
        public void TheLoadingRoomMonologueKeepsThePortalShutUntilItEnds()
        {
            AkSoundEngine.SetEventLength("VO_Monologue", 3);
            BootToMenu();
            // Levels 0 and 2 both get the 3-second monologue as their loading-room line.
            LevelManager.GetLevelData(0).SetField("loadingRoomVoiceOver", new Event("VO_Monologue"));
            LevelManager.GetLevelData(2).SetField("loadingRoomVoiceOver", new Event("VO_Monologue"));
            GameObject portal = null;
            // The loading room is built by this callback each time it loads, so portal refers to
            // the newest instance.
            SceneCatalog.Register(GameScenes.LoadingRoom, _ =>
            {
                GameScenes.Add<ScriptableTags>(new GameObject("Spawn"), ("tags", new List<ScriptableTag> { GameScenes.SpawnTag }));
                portal = Box("Portal", GameScenes.LoadingRoomPortalPosition, true);
                var animation = GameScenes.Add<LevelExitPortalAnimation>(new GameObject("PortalAnimation"), ("portalFunctionality", portal), ("IsAlwaysActivated", false));
                animation.SetField("animator", animation.gameObject.AddComponent<Animator>());
                Sequence<LoadingRoomEventSequence>(GameScenes.Add<LevelEvent_LoadingRoomVoiceOver>(new GameObject("Monologue"), ("portal", animation)).gameObject);
            });

            LevelManager.LoadLevel(0);
            Assert.True(EngineLoop.RunUntil(() => VoiceOverPlayer.IsPlaying, 10));
            // Two seconds into the 3-second line the portal is still shut, and it opens one frame
            // after the line ends.
            EngineLoop.RunFor(2);
            Assert.False(portal.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => !VoiceOverPlayer.IsPlaying, 2));
            EngineLoop.Step();
            Assert.True(portal.activeSelf);
            Assert.True(SaveFile.Current.MonologueFinished);

            // Another level than the saved one opens its portal at once and leaves the flag alone.
            SaveFile.Current.MonologueFinished = false;
            LevelManager.LoadLevel(2);
            // Unity's bool conversion on portal waits until the rebuilt loading room has made a
            // live portal object.
            Assert.True(EngineLoop.RunUntil(() => VoiceOverPlayer.IsPlaying && portal, 10));
            EngineLoop.RunFor(0.5f);
            Assert.True(portal.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => !VoiceOverPlayer.IsPlaying, 5));
            Assert.False(SaveFile.Current.MonologueFinished);
        }

        [Fact]
        public void OneShotsPlayTheirLineOnceAfterTheirDelay()
        {
            foreach (var name in new[] { "VO_Barrier", "VO_Unmark", "VO_UnmarkAlways" })
                AkSoundEngine.SetEventLength(name, 0.2f);
            BarrierHitFeedback barrier = null;
            LoadLevel(() =>
            {
                var feedback = GameScenes.Inactive("Feedback");
                feedback.AddComponent<MeshFilter>();
                feedback.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                var wall = Box("Barrier", new Vector3(0, 1, 0));
                wall.AddComponent<MeshFilter>().mesh = new Mesh();
                barrier = GameScenes.Add<BarrierHitFeedback>(wall, ("objectSwapSettings", GameScenes.Asset<ObjectSwapSettings>("Swap")),
                    ("BarrierFeedback", feedback.MakePrefab()));
                GameScenes.Add<BarrierVoiceOverOneShot>(wall, ("voiceOverEvent", new Event("VO_Barrier")), ("barrier", barrier), ("delay", 1f));

                // The target floats at eye height 3 ahead of spawn with gravity off, so the
                // right-button tap below marks it.
                var target = Box("Swapable", GameScenes.LevelSpawn + new Vector3(0, 1.6f, 3));
                GameScenes.Add<Swapable>(target, ("swapPositionTarget", target.AddComponent<Rigidbody>()));
                target.GetComponent<Rigidbody>().useGravity = false;
                var unmark = Box("UnmarkBarrier", GameScenes.LevelSpawn + new Vector3(0, 1, -2), true);
                var unmarkBarrier = GameScenes.Add<UnmarkBarrier>(unmark, ("playerTag", GameScenes.PlayerTag), ("collider", unmark.GetComponent<BoxCollider>()),
                    ("reliableTrigger", unmark.AddComponent<ReliableTrigger>()));
                GameScenes.Add<UnmarkBarrierVoiceOverOneShot>(unmark, ("unmarkBarrier", unmarkBarrier), ("voiceOverEvent", new Event("VO_Unmark")));
                GameScenes.Add<UnmarkBarrierVoiceOverOneShot>(unmark, ("unmarkBarrier", unmarkBarrier), ("voiceOverEvent", new Event("VO_UnmarkAlways")),
                    ("playAlways", true), ("delay", 0.5f));
            });

            // The second display 0.5 s later neither restarts nor repeats the 1-second delay.
            // Nothing plays by 0.9 s and exactly one line has played by 1.1 s, timed from the
            // first display.
            barrier.Display(Vector3.zero);
            EngineLoop.RunFor(0.5f);
            barrier.Display(Vector3.zero);
            EngineLoop.RunFor(0.4f);
            Assert.Empty(log);
            EngineLoop.RunFor(0.2f);
            Assert.Equal("VO_Barrier", Assert.Single(log).what);

            // The player walks back into an unmark barrier while something is selected.
            InputDriver.Tap("<Mouse>/rightButton");
            EngineLoop.RunFor(0.5f);
            // Walking back with S reaches the unmark barrier 2 behind spawn while the target is
            // still marked.
            InputDriver.Press("<Keyboard>/s");
            Assert.True(EngineLoop.RunUntil(() => log.Any(e => e.what == "VO_UnmarkAlways"), 5));
            // Both one-shots play, VO_Unmark first, and the played flag is saved.
            Assert.Equal(new[] { "VO_Unmark", "VO_UnmarkAlways" }, log.Select(e => e.what).Where(w => w.StartsWith("VO_Unmark")));
            Assert.True(SaveFile.Current.UnmarkBarrierVoiceOverPlayed);
        }

        /// <summary>
        /// The tests treat the times as milliseconds: item 0–1000 is shown at 0.5 s and hidden by
        /// 1.25 s.
        /// </summary>
        private static SubtitleItem Item(int start, int end, params string[] lines) => new() { StartTime = start, EndTime = end, Lines = lines.ToList() };

        /// <summary>
        /// Reads SubtitleVisual's private text and layout canvas group fields through GetField.
        /// </summary>
        private static (TextMeshProUGUI text, CanvasGroup box) Subtitles()
        {
            var visual = Object.FindObjectOfType<SubtitleVisual>();
            return ((TextMeshProUGUI)visual.GetField("text"), (CanvasGroup)visual.GetField("layoutCanvasGroup"));
        }

        [Fact]
        public void SubtitlesShowEachItemInItsWindowInTheCurrentLanguage()
        {
            var english = GameScenes.Asset<SubtitleAsset>("VO_Intro_en");
            english.Subtitles.AddRange(new[] { Item(0, 1000, "Welcome,", "test subject."), Item(1500, 2500, "Swap!") });
            var german = GameScenes.Asset<SubtitleAsset>("VO_Intro_de");
            german.Subtitles.Add(Item(0, 1000, "Willkommen."));
            Localization.RegisterAsset("VO_Intro", english, "en");
            Localization.RegisterAsset("VO_Intro", german, "de");
            AkSoundEngine.SetEventLength("VO_Intro", 3);
            BootToMenu();
            var (text, box) = Subtitles();
            Assert.Equal(0, box.alpha);

            VoiceOverPlayer.Play(new Event("VO_Intro"));
            EngineLoop.RunFor(0.5f);
            // An item's lines are joined with a newline, and both the text and the box are fully
            // visible.
            Assert.Equal(("Welcome,\ntest subject.", 1f, 1f), (text.text, text.color.a, box.alpha));
            EngineLoop.RunFor(0.75f);
            // At 1.25 s, between the items, the text alpha is 0 while the box stays up. At 1.75 s
            // the second item (1500–2500) shows.
            Assert.Equal((0f, 1f), (text.color.a, box.alpha));
            EngineLoop.RunFor(0.5f);
            Assert.Equal(("Swap!", 1f), (text.text, text.color.a));
            // A line without subtitles that cuts this one off starts with the text cleared.
            VoiceOverPlayer.Play(new Event("VO_Aside"));
            EngineLoop.Step();
            Assert.Equal(0, text.color.a);
            Assert.True(EngineLoop.RunUntil(() => !VoiceOverPlayer.IsPlaying, 2));
            // The box hides once no line is playing.
            Assert.Equal(0, box.alpha);

            // After switching the language, the same line picks the German asset registered under
            // VO_Intro.
            Localization.CurrentLanguage = "de";
            VoiceOverPlayer.Play(new Event("VO_Intro"));
            EngineLoop.RunFor(0.5f);
            Assert.Equal("Willkommen.", text.text);
        }

        [Fact]
        public void SubtitleOptionsRestoredBeforeTheVisualStartsAreReadAtStart()
        {
            var serif = GameScenes.Asset<TMP_FontAsset>("Serif");
            var materials = new[] { new Material((Shader)null), new Material((Shader)null) };
            // Each option is applied before BootToMenu, so SubtitleVisual finds the stored values
            // only when it starts.
            GameScenes.Asset<SubtitleSizeOption>("Large").SetField("fontSize", 48).GetOption().Apply();
            GameScenes.Asset<FontOption>("SerifFont").SetField("fontAsset", serif).GetOption().Apply();
            GameScenes.Asset<SubtitleMaterialOption>("Materials").SetField("referencedFontAssets", new[] { serif, GameScenes.Asset<TMP_FontAsset>("Sans") })
                .SetField("fontMaterials", materials).GetOption().Apply();
            BootToMenu();
            var (text, _) = Subtitles();
            // Serif is the first referenced font asset, so it is paired with the first material.
            Assert.Equal((serif, materials[0], 48f), (text.font, text.fontSharedMaterial, text.fontSize));
        }

        private static TutorialPanel PopUp(string messageKey, out Identifier id)
        {
            // The Identifier asset is named after the message key and links the inactive pop-up to
            // the tutorial event that opens it.
            id = GameScenes.Asset<Identifier>(messageKey);
            var popUp = GameScenes.Inactive(messageKey);
            return GameScenes.Add<TutorialPanel>(popUp, ("id", id), ("messageKey", messageKey), ("inputKey", "Jump"),
                ("messageDisplay", popUp.AddComponent<TextMeshProUGUI>()));
        }

        /// <summary>
        /// A minimum duration of zero lets the prompt close as soon as the action is done.
        /// </summary>
        private static LevelEvent_TutorialInfo Tutorial(TutorialAction action, Identifier id) =>
            GameScenes.Add<LevelEvent_TutorialInfo>(new GameObject("Tutorial"), ("playerAction", action), ("popUpID", id), ("minPopUpDuration", 0.0));

        /// <summary>
        /// Listens for the Jump action of a fresh PlayerControls instance.
        /// </summary>
        private static TutorialInputAction JumpAction() => GameScenes.Add<TutorialInputAction>(new GameObject("Jump"),
            ("playerActionRef", InputActionReference.Create(new global::PlayerControls().Main.Jump)));

        [Fact]
        public void TutorialPromptShowsTheKeyOfTheDeviceInUseUntilTheActionIsDone()
        {
            Localization.SetString("tutorial_jump", "en", "Press {0} to jump");
            AkSoundEngine.SetEventLength("VO_Tutorial", 1);
            TutorialPanel panel = null;
            LoadLevel(() =>
            {
                panel = PopUp("tutorial_jump", out var id);
                Sequence<LevelEventSequence>(Tutorial(JumpAction(), id).SetField("initialVoiceOver", new Event("VO_Tutorial"))
                    .SetField("delayAfterVoiceOver", 1f).gameObject);
            });
            var text = panel.GetComponent<TextMeshProUGUI>();
            // buttonEast does not complete the jump, so it only makes the DualShock the device in
            // use, as the sprite name later shows.
            InputDriver.Tap("<DualShockGamepad>/buttonEast");
            // The prompt waits for the 1-second line plus the 1-second delay after it, so it is
            // still closed at 1 s and opens within the next second.
            EngineLoop.RunFor(1);
            Assert.False(panel.IsOpen);
            Assert.True(EngineLoop.RunUntil(() => panel.IsOpen, 1));
            Assert.Equal("Press <sprite name=\"DS_Jump\"> to jump", text.text);

            // X on the keyboard switches the sprite without closing the prompt. buttonSouth on a
            // generic gamepad does the jump and closes it, leaving the XInput sprite shown.
            InputDriver.Tap("<Keyboard>/x");
            EngineLoop.RunFor(0.5f);
            Assert.Equal("Press <sprite name=\"Keyboard_Jump\"> to jump", text.text);
            InputDriver.Tap("<Gamepad>/buttonSouth");
            Assert.True(EngineLoop.RunUntil(() => !panel.IsOpen, 1));
            Assert.Equal("Press <sprite name=\"XInput_Jump\"> to jump", text.text);
        }

        [Fact]
        public void AnActionDoneDuringTheLineSkipsThePrompt()
        {
            AkSoundEngine.SetEventLength("VO_Tutorial", 5);
            AkSoundEngine.SetEventLength("VO_Next", 5);
            TutorialPanel panel = null;
            var after = 0;
            LoadLevel(() =>
            {
                panel = PopUp("tutorial_jump", out var id);
                var afterVoiceOver = new UnityEvent();
                afterVoiceOver.AddListener(() => after++);
                Sequence<LevelEventSequence>(Tutorial(JumpAction(), id).SetField("initialVoiceOver", new Event("VO_Tutorial"))
                    .SetField("afterVoiceOverEvent", afterVoiceOver).gameObject, VoiceEvent("VO_Next"));
            });
            // Space jumps while the 5-second tutorial line plays. Both lines are logged within a
            // second, so the sequence moves on without waiting out that line or opening the
            // prompt.
            InputDriver.Tap("<Keyboard>/space");
            Assert.True(EngineLoop.RunUntil(() => log.Count == 2, 1));
            Assert.Equal(new[] { "VO_Tutorial", "VO_Next" }, log.Select(e => e.what));
            EngineLoop.RunFor(1);
            Assert.False(panel.IsOpen);
            // The after-voice-over event still runs exactly once.
            Assert.Equal(1, after);
        }

        [Fact]
        public void EachKindOfTutorialActionClosesItsPrompt()
        {
            var panels = new List<TutorialPanel>();
            GameObject[] targets = null;
            LoadLevel(() =>
            {
                // The targets stand straight ahead at eye height, nearest first: the button at
                // 1.5, the collect button at 2, the crate at 2.5 and the statue at 5.
                Vector3 Ahead(float z) => GameScenes.LevelSpawn + new Vector3(0, 1.6f, z);
                var button = GameScenes.Add<SignalButton>(Box("Button", Ahead(1.5f)));
                var collect = Box("Collect", Ahead(2));
                var collectButton = GameScenes.Add<SwapPowerCollectButton>(collect, ("visualEffect", collect.AddComponent<UnityEngine.VFX.VisualEffect>()));
                var crate = Box("Crate", Ahead(2.5f));
                crate.AddComponent<Rigidbody>().useGravity = false;
                var portable = Portable(crate, crate.GetComponent<Rigidbody>(), crate);
                var statue = Box("Statue", Ahead(5));
                statue.AddComponent<Rigidbody>().useGravity = false;
                GameScenes.Add<Swapable>(statue, ("swapPositionTarget", statue.GetComponent<Rigidbody>()), ("playerSwapable", true));
                targets = new[] { button.gameObject, collect, crate, statue };

                // The collect button stays off until its tutorial's voice part is over.
                var unlock = new UnityEvent();
                unlock.AddListener(() => collectButton.enabled = true);
                var events = new[]
                {
                    Tutorial(GameScenes.Add<TutorialSignalButtonAction>(new GameObject("Press"), ("signalButton", button)), Add(panels)),
                    Tutorial(GameScenes.Add<TutorialCollectSwapPowerAction>(new GameObject("Collect"), ("collectButton", collectButton)), Add(panels))
                        .SetField("afterVoiceOverEvent", unlock),
                    Tutorial(GameScenes.Add<TutorialPickUpAction>(new GameObject("PickUp"), ("objectToPickUp", portable)), Add(panels)),
                    Tutorial(new GameObject("Swap").AddComponent<TutorialSwapPerformedAction>(), Add(panels)),
                };
                Sequence<LevelEventSequence>(events.Select(e => e.gameObject).ToArray());
            });

            // E presses the button, collects the power and picks up the crate in turn, and the
            // left button player-swaps with the statue.
            var inputs = new[] { "<Keyboard>/e", "<Keyboard>/e", "<Keyboard>/e", "<Mouse>/leftButton" };
            for (int i = 0; i < inputs.Length; i++)
            {
                // RunUntil evaluates the lambda before the loop advances, so it reads the current
                // i. Each prompt opens only after the previous one closed, so a single panel is
                // open at a time.
                Assert.True(EngineLoop.RunUntil(() => panels[i].IsOpen, 1), $"prompt {i} opens");
                Assert.Single(PanelManager.OpenPanels);
                InputDriver.Tap(inputs[i]);
                Assert.True(EngineLoop.RunUntil(() => !panels[i].IsOpen, 1), $"prompt {i} closes");
                // Hiding the handled target clears the line of sight to the next one behind it.
                targets[i].SetActive(false);
            }
        }

        /// <summary>
        /// Keys follow the list's length, giving tutorial_0, tutorial_1 and so on, so each prompt
        /// gets its own Identifier asset.
        /// </summary>
        private static Identifier Add(List<TutorialPanel> panels)
        {
            panels.Add(PopUp("tutorial_" + panels.Count, out var id));
            return id;
        }
    }
}
