/*
 * Builds an options menu in code, activates it, then drives it through EventSystem selection,
 * move, submit and pointer clicks, checking what reaches engine settings, the save file,
 * RuntimeOptions and the on-screen labels. Choice, Slider and Row add rows under the root from
 * Menu(), while Wrappers and OnOff make the option assets the rows step through. Every test adds
 * all its rows first and calls SetActive(true) last. RebindRow builds a separate jump-binding row
 * that is active as soon as it returns. The constructor hooks log capture and registers the on/off
 * strings that the label asserts compare against, and Dispose undoes the hook and the platform
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Host;
using Prinetix.LionLocalization;
using Prinetix.Swaperoo;
using TMPro;
using TNRD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using PlayerInput = Prinetix.Swaperoo.PlayerInput;

namespace Game.Tests
{
    /// <summary>The options menu, built as the menu scene would hold it, driven by selection, move, submit and clicks.</summary>
    public class OptionTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Holds the text of every message logged with a type other than LogType.Log. Tests look in
        /// it for "[Localization]" prefixes and for the missing-binding warning.
        /// </summary>
        private readonly List<string> warnings = new();

        /// <summary>
        /// xUnit builds a new instance for each test, so the log hook and both strings are set up
        /// again before every test body runs.
        /// </summary>
        public OptionTests()
        {
            // Subscribed before any test boots, so warnings raised during boot are captured too.
            EngineLoop.Logged += OnLogged;
            // "Off" and "On" are the exact label texts the asserts expect for the options.off and
            // options.on keys.
            Localization.SetString("options.off", "en", "Off");
            Localization.SetString("options.on", "en", "On");
        }

        /// <summary>
        /// Unhooks the log handler and puts the platform back to LinuxPlayer before the inherited
        /// Dispose runs. Without the reset, the WindowsPlayer setting from the screen-mode test
        /// would carry into later tests.
        /// </summary>
        void IDisposable.Dispose()
        {
            EngineLoop.Logged -= OnLogged;
            EngineLoop.Platform = RuntimePlatform.LinuxPlayer;
            Dispose();
        }

        private void OnLogged(LogType type, string message)
        {
            // Warnings, errors and exceptions are all kept; plain Log messages are dropped.
            if (type != LogType.Log) warnings.Add(message);
        }

        /// <summary>
        /// The row is read after each Submit. The first Submit must turn VSync off, and the later
        /// Submit must bring it back on, with the save entry tracking the value.
        /// </summary>
        [Fact]
        public void AChoiceStepsBothWaysAppliesStoresAndShowsItsLabelOnce()
        {
            BootToMenu();
            var menu = Menu();
            var vSync = Choice(menu, "VSync", row => GameScenes.Add<VSyncOptionProvider>(row,
                ("disabledKey", "options.off"), ("enabledKey", "options.on")));
            menu.SetActive(true);
            Assert.Equal("On", Label(vSync));
            // A default of -1 tells a missing save entry apart from a stored 0.
            Assert.Equal(1, SaveFile.Current.GetOption("VSync", -1));

            // Move and Submit go to whatever the EventSystem has selected, so the row must be
            // selected first.
            Select(vSync);
            Move(MoveDirection.Right);
            Submit();
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal("Off", Label(vSync));
            Assert.Equal(0, SaveFile.Current.GetOption("VSync", -1));

            Move(MoveDirection.Left);
            Move(MoveDirection.Left);
            Submit();
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal("On", Label(vSync));
            // No localization warnings means both label keys resolved.
            Assert.DoesNotContain(warnings, w => w.StartsWith("[Localization]"));
        }

        /// <summary>
        /// The available list holds 1280x720 twice, so any de-duplication shows up in how the right
        /// arrow wraps.
        /// </summary>
        [Fact]
        public void ResolutionChoicesAreTheDistinctSizesAndKeepTheScreenMode()
        {
            Screen.SetAvailableResolutions(new[] { Size(1280, 720), Size(1280, 720), Size(1920, 1080) });
            // Set before boot, so the test can check that changing the resolution leaves the mode
            // as it was.
            Screen.fullScreenMode = FullScreenMode.Windowed;
            BootToMenu();
            var menu = Menu();
            var resolution = Choice(menu, "Resolution", row => row.AddComponent<ResolutionOptionProvider>());
            menu.SetActive(true);
            // The row opens on the current screen size, 1920 x 1080.
            Assert.Equal("1920 x 1080", Label(resolution));

            // Stepping right from 1920x1080 wraps to the first size, 1280x720.
            Click(Arrow(resolution, "Right"));
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal("1280 x 720", Label(resolution));
            // With the choices [1280x720, 1920x1080] the second click lands back on 1920. If the
            // duplicate were kept ([1280, 1280, 1920]) it would land on 1280 again, so this line
            // proves the duplicate is dropped.
            Click(Arrow(resolution, "Right"));
            Assert.Equal(1920, Screen.width);
            Assert.DoesNotContain(warnings, w => w.StartsWith("[Localization]"));
        }

        [Fact]
        public void ScreenModesOnOfferFollowThePlatform()
        {
            // Reset to LinuxPlayer in Dispose.
            EngineLoop.Platform = RuntimePlatform.WindowsPlayer;
            BootToMenu();
            var menu = Menu();
            // One DisplayModeOption asset for every FullScreenMode value, in the enum's value
            // order, each with the enum name as both asset name and display key.
            var modes = Enum.GetValues<FullScreenMode>().Select(mode => (OptionWrapper)GameScenes.Asset<DisplayModeOption>(mode.ToString())
                .SetField("displayMode", mode).SetField("displayNameKey", mode.ToString())).ToList();
            // Enum.GetValues returns values sorted, so casting the mode to int indexes its own
            // wrapper in the list.
            var screenMode = Choice(menu, "ScreenMode", row => GameScenes.Add<OptionObjectProvider>(row,
                ("defaultOption", modes[(int)FullScreenMode.FullScreenWindow]), ("options", modes)));
            menu.SetActive(true);
            // The label is the enum name itself, because no localization string is registered for
            // these keys.
            Assert.Equal(nameof(FullScreenMode.FullScreenWindow), Label(screenMode));

            // Records the screen mode after each of three right clicks.
            var seen = new List<FullScreenMode>();
            for (int i = 0; i < 3; i++)
            {
                Click(Arrow(screenMode, "Right"));
                seen.Add(Screen.fullScreenMode);
            }
            // From FullScreenWindow the clicks reach Windowed, then wrap to ExclusiveFullScreen,
            // then return to FullScreenWindow. MaximizedWindow, which sits between
            // FullScreenWindow and Windowed in the list, is never reached, so on WindowsPlayer
            // only three modes are on offer.
            Assert.Equal(new[] { FullScreenMode.Windowed, FullScreenMode.ExclusiveFullScreen, FullScreenMode.FullScreenWindow }, seen);
        }

        [Fact]
        public void SubtitleChoicesReachTheSubtitlesThroughRuntimeOptions()
        {
            BootToMenu();
            // The subtitle visual comes from the booted scene; its private fields are read by
            // reflection through GetField.
            var visual = Object.FindObjectOfType<SubtitleVisual>();
            var text = (TextMeshProUGUI)visual.GetField("text");
            var fonts = new[] { GameScenes.Asset<TMP_FontAsset>("Serif"), GameScenes.Asset<TMP_FontAsset>("Sans") };
            // Shader-less materials are enough here, since only which material instance is
            // assigned is compared.
            var materials = new List<Material> { new Material((Shader)null), new Material((Shader)null) };
            var menu = Menu();
            var font = Choice(menu, "Font", row => Wrappers(row, fonts.Select(f => (OptionWrapper)GameScenes.Asset<FontOption>(f.name)
                .SetField("fontAsset", f)).ToArray()));
            // fontMaterials and referencedFontAssets pair up by index: Serif goes with
            // materials[0] and Sans with materials[1].
            var material = Choice(menu, "Material", row => Wrappers(row, GameScenes.Asset<SubtitleMaterialOption>("Outline")
                .SetField("fontMaterials", materials).SetField("referencedFontAssets", fonts.ToList())));
            var size = Choice(menu, "Size", row => Wrappers(row, GameScenes.Asset<SubtitleSizeOption>("Small").SetField("fontSize", 24),
                GameScenes.Asset<SubtitleSizeOption>("Large").SetField("fontSize", 40)));
            // OnOff puts On first, and Wrappers makes the first option the default, so subtitles,
            // letterbox and caps all start On.
            var shown = Choice(menu, "Subtitles", row => Wrappers(row, OnOff<SubtitleOption>()));
            var letterbox = Choice(menu, "Letterbox", row => Wrappers(row, OnOff<LetterBoxingOption>()));
            var caps = Choice(menu, "Caps", row => Wrappers(row, OnOff<TextCapsOption>()));
            menu.SetActive(true);
            // Before any input, the first font, its paired material and the Small size of 24 are
            // applied.
            Assert.Equal((fonts[0], materials[0], 24f), (text.font, text.fontSharedMaterial, text.fontSize));

            // The material row is never clicked, yet the material must switch to materials[1],
            // because it follows the font change to Sans.
            foreach (var choice in new[] { font, size, shown, letterbox, caps })
                Click(Arrow(choice, "Right"));
            Assert.Equal((fonts[1], materials[1], 40f), (text.font, text.fontSharedMaterial, text.fontSize));
            // Turning subtitles off deactivates the layout canvas group's GameObject, and turning
            // letterbox off disables the letterbox image.
            Assert.False(((CanvasGroup)visual.GetField("layoutCanvasGroup")).gameObject.activeSelf);
            Assert.False(((Image)visual.GetField("letterbox")).enabled);
            // Turning caps off is published as the bool runtime option "TextCaps" = false.
            Assert.True(RuntimeOptions.TryGetOption("TextCaps", out Option<bool> capsOption) && !capsOption.Value);
            Assert.Equal("Off", Label(caps));
        }

        [Fact]
        public void OnOffRowsOfferTheInvertedLookAndAimAssist()
        {
            LoadLevel();
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            var menu = Menu();
            // Reverse puts Off first, so both rows default to Off and one right click turns each
            // On.
            var invertY = Choice(menu, "InvertY", row => Wrappers(row, OnOff<FeatureEnabledOption>("InvertCameraYAxis").Reverse().ToArray()));
            var aimAssist = Choice(menu, "AimAssist", row => Wrappers(row, OnOff<FeatureEnabledOption>("AimAssist").Reverse().ToArray()));
            menu.SetActive(true);
            // Aim assist starts off, matching the Off default.
            Assert.False((bool)camera.GetComponent<AimAssist>().GetField("aimAssistEnabled"));

            Click(Arrow(invertY, "Right"));
            Click(Arrow(aimAssist, "Right"));
            Assert.Equal("On", Label(invertY));
            Assert.True((bool)camera.GetComponent<AimAssist>().GetField("aimAssistEnabled"));
            // A positive vertical mouse delta normally lowers pitch (see the player look tests),
            // so a positive pitch here shows the inversion took effect.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(0, 10));
            EngineLoop.RunFor(0.1f);
            Assert.True(camera.Pitch > 0, $"looked down with the inverted axis: {camera.Pitch}");
        }

        /// <summary>
        /// Sliders map their whole-number value to the published value: FOV uses it directly, while
        /// sensitivity and letterbox opacity are divided by 100.
        /// </summary>
        [Fact]
        public void SlidersMoveWithInputPublishAndStoreTheirValue()
        {
            LoadLevel();
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            var letterbox = (Image)Object.FindObjectOfType<SubtitleVisual>().GetField("letterbox");
            var menu = Menu();
            // The third argument is the row's y. The rows sit at 0, -1 and -2, so each Move Down
            // goes fov, then sensitivity, then letterbox.
            var fov = Slider<FieldOfViewSlider>(menu, "fov", 0);
            // The sensitivity row starts at 100, which publishes 1.0, and writes its value to the
            // runtime option "CameraSensitivity".
            var sensitivity = Slider<FloatOptionSlider>(menu, "sensitivity", -1, 100).SetField("optionId", "CameraSensitivity");
            Slider<SubtitleLetterboxOpacitySlider>(menu, "letterbox", -2, 80);
            menu.SetActive(true);
            // Defaults are published on activation: FOV 60, and letterbox 80 gives alpha 0.8.
            Assert.Equal(60, camera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView);
            Assert.Equal(0.8f, letterbox.color.a, 3);

            Select(fov);
            // One Right step moves fov from 60 to 61, and 61 appears on the lens, in the label and
            // in the save file.
            Move(MoveDirection.Right);
            Assert.Equal(61, camera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView);
            Assert.Equal("61", Display(fov));
            Assert.Equal(61, SaveFile.Current.GetOption("fov", 0));

            Move(MoveDirection.Down);
            // Sensitivity steps from 100 to 99: the camera gets 99 / 100 = 0.99, the label reads
            // "0.99", and the save file keeps the raw 99.
            Move(MoveDirection.Left);
            Assert.Equal(0.99f, (float)camera.GetField("sensitivity"), 3);
            Assert.Equal("0.99", Display(sensitivity));
            Assert.Equal(99, SaveFile.Current.GetOption("sensitivity", 0));

            Move(MoveDirection.Down);
            // Letterbox steps from 80 to 79, giving alpha 0.79 while 79 is saved.
            Move(MoveDirection.Left);
            Assert.Equal(0.79f, letterbox.color.a, 3);
            Assert.Equal(79, SaveFile.Current.GetOption("letterbox", 0));
        }

        [Fact]
        public void ResetPutsEveryOptionUnderItBackToItsDefault()
        {
            BootToMenu();
            var menu = Menu();
            var vSync = Choice(menu, "VSync", row => GameScenes.Add<VSyncOptionProvider>(row,
                ("disabledKey", "options.off"), ("enabledKey", "options.on")));
            var fov = Slider<FieldOfViewSlider>(menu, "fov", -1);
            // The reset button is itself a child of the menu that is passed as optionsParent.
            var reset = GameScenes.Child(menu, "Reset").AddComponent<Button>();
            reset.onClick.AddListener(GameScenes.Add<ResetOption>(menu, ("optionsParent", menu)).ResetOptions);
            menu.SetActive(true);
            // The left arrow takes VSync from 1 to 0.
            Click(Arrow(vSync, "Left"));
            Select(fov);
            // FOV steps from 60 to 59, giving the changed state asserted next.
            Move(MoveDirection.Left);
            Assert.Equal((0, 59), (QualitySettings.vSyncCount, SaveFile.Current.GetOption("fov", 0)));

            Click(reset);
            // After the reset, VSync is back to 1, shown as "On" and saved as 1. FOV is back to 60
            // on the slider, the label, the save file and the runtime "FieldOfView" option.
            Assert.Equal((1, "On", 1), (QualitySettings.vSyncCount, Label(vSync), SaveFile.Current.GetOption("VSync", -1)));
            Assert.Equal((60, "60", 60), ((int)fov.GetComponentInChildren<Slider>().value, Display(fov), SaveFile.Current.GetOption("fov", 0)));
            Assert.True(RuntimeOptions.TryGetOption("FieldOfView", out Option<int> option) && option.Value == 60);
        }

        [Fact]
        public void OptionsAndProgressSurviveARestartAndTheMenuShowsThem()
        {
            // Holding W walks the player through to level index 2 within 10 seconds, giving level
            // progress to persist.
            LoadLevel();
            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(() => LevelManager.CurrentLevelIndex == 2, 10));
            var menu = Menu();
            var vSync = Choice(menu, "VSync", row => GameScenes.Add<VSyncOptionProvider>(row,
                ("disabledKey", "options.off"), ("enabledKey", "options.on")));
            Slider<FieldOfViewSlider>(menu, "fov", -1);
            menu.SetActive(true);
            // VSync goes On to Off (0), then FOV goes 60 to 61 below.
            Click(Arrow(vSync, "Right"));
            // Slider's return value was discarded, so the row is found again under the menu.
            Select(menu.GetComponentInChildren<FieldOfViewSlider>());
            Move(MoveDirection.Right);

            // Restart followed by BootToMenu simulates a fresh launch that reads the stored save.
            Restart();
            BootToMenu();
            Assert.Equal(2, LevelManager.CurrentLevelIndex);
            // Right after boot, vSyncCount is still 1. The saved Off only shows up once the
            // rebuilt row is activated, as the next asserts show.
            Assert.Equal(1, QualitySettings.vSyncCount);
            menu = Menu();
            vSync = Choice(menu, "VSync", row => GameScenes.Add<VSyncOptionProvider>(row,
                ("disabledKey", "options.off"), ("enabledKey", "options.on")));
            // A fresh menu and rows are built after the restart.
            var fov = Slider<FieldOfViewSlider>(menu, "fov", -1);
            menu.SetActive(true);
            Assert.Equal((0, "Off"), (QualitySettings.vSyncCount, Label(vSync)));
            // The restored FOV of 61 reaches the slider, its label and the runtime "FieldOfView"
            // option.
            Assert.Equal((61f, "61"), (fov.GetComponentInChildren<Slider>().value, Display(fov)));
            Assert.True(RuntimeOptions.TryGetOption("FieldOfView", out Option<int> option) && option.Value == 61);
        }

        [Fact]
        public void RebindTakesTheNextKeyUnlessEscapedKeepsItOverARestartAndResetBringsTheDefaultBack()
        {
            BootToMenu();
            var events = new List<string>();
            // Both events are static, so the handlers are removed in the finally block even when
            // an assert fails.
            Action<InputAction, int> started = (action, index) => events.Add($"started {action.name} {index}");
            Action<bool> completed = saved => events.Add($"completed {saved}");
            PlayerInput.RebindStarted += started;
            PlayerInput.RebindCompleted += completed;
            try
            {
                var (rebind, reset) = RebindRow(0);
                Click(rebind);
                // Escape ends the rebind without saving, so completed reports False and space
                // still jumps.
                InputDriver.Tap("<Keyboard>/escape");
                EngineLoop.RunFor(0.1f);
                Assert.Equal(new[] { "started Jump 0", "completed False" }, events);
                Assert.True(Jumps("<Keyboard>/space"));

                // An unknown binding starts no rebind.
                var (unknown, _) = RebindRow(5);
                // Index 5 is out of range for the Jump action, so no event fires, a warning is
                // logged, and K is not bound.
                Click(unknown);
                InputDriver.Tap("<Keyboard>/k");
                EngineLoop.RunFor(0.1f);
                Assert.Equal(2, events.Count);
                Assert.Contains(warnings, w => w.Contains("Binding index 5 does not exist"));
                Assert.False(Jumps("<Keyboard>/k"));

                events.Clear();
                Click(rebind);
                // A mouse click does not complete the rebind; it stays open until the K press.
                InputDriver.Tap("<Mouse>/leftButton");
                EngineLoop.RunFor(0.1f);
                Assert.Equal(new[] { "started Jump 0" }, events);
                InputDriver.Tap("<Keyboard>/k");
                EngineLoop.RunFor(0.1f);
                Assert.Equal(new[] { "started Jump 0", "completed True" }, events);
                Assert.True(Jumps("<Keyboard>/k"));

                // The new K binding must survive a restart. The gamepad binding stays untouched,
                // and space is no longer bound.
                Restart();
                BootToMenu();
                Assert.True(Jumps("<Keyboard>/k"));
                Assert.True(Jumps("<Gamepad>/buttonSouth"));
                Assert.False(Jumps("<Keyboard>/space"));

                (_, reset) = RebindRow(0);
                // Resetting binding 0 brings space back and removes K.
                Click(reset);
                Assert.True(Jumps("<Keyboard>/space"));
                Assert.False(Jumps("<Keyboard>/k"));
            }
            finally
            {
                PlayerInput.RebindStarted -= started;
                PlayerInput.RebindCompleted -= completed;
            }
        }

        private static GameObject Menu()
        {
            var menu = GameScenes.Inactive("OptionsMenu");
            menu.transform.position = new Vector3(10, 0, 0);
            return menu;
        }

        /// <summary>A choice row: label, arrow buttons either side (their inspector listeners step the choice).</summary>
        private static SelectOptionUI Choice(GameObject menu, string saveId, Func<GameObject, Component> provider)
        {
            // The row's position comes from Row, while the arrows sit one unit to its left and
            // right.
            var row = Row(menu, saveId);
            var label = GameScenes.Child(row, "Label").AddComponent<TextMeshProUGUI>();
            var left = GameScenes.Child(row, "Left").AddComponent<Button>();
            var right = GameScenes.Child(row, "Right").AddComponent<Button>();
            left.transform.localPosition = Vector3.left;
            right.transform.localPosition = Vector3.right;
            // provider must return a component that implements IOptionProvider, or the cast throws
            // InvalidCastException.
            var ui = GameScenes.Add<SelectOptionUI>(row, ("optionProvider", new SerializableInterface<IOptionProvider>((IOptionProvider)provider(row))),
                ("optionDisplay", label), ("leftButton", left), ("rightButton", right), ("saveFileIdentifier", saveId));
            left.onClick.AddListener(ui.SelectPreviousOption);
            right.onClick.AddListener(ui.SelectNextOption);
            return ui;
        }

        private static T Slider<T>(GameObject menu, string saveId, float y, int defaultValue = 60) where T : SavedSlider
        {
            var row = Row(menu, saveId);
            // Replaces the y that Row chose, so the caller controls the row order.
            row.transform.localPosition = new Vector3(0, y, 0);
            var slider = GameScenes.Child(row, "Slider").AddComponent<Slider>();
            // The minimum stays at Slider's default of 0, so values run as whole numbers from 0 to
            // 120.
            slider.maxValue = 120;
            slider.wholeNumbers = true;
            // With the child Slider's navigation turned off, move events sent to the row are not
            // consumed by the Slider itself.
            slider.navigation = new Navigation { mode = Navigation.Mode.None };
            return GameScenes.Add<T>(row, ("saveFileIdentifier", saveId), ("defaultValue", defaultValue), ("slider", slider),
                ("sliderValueDisplay", GameScenes.Child(row, "Value").AddComponent<TextMeshProUGUI>()));
        }

        private static GameObject Row(GameObject menu, string name)
        {
            var row = GameScenes.Child(menu, name);
            // childCount already includes the new row, so rows go down by 2 as they are added. The
            // first row in an empty menu gets y = -2, the second -4.
            row.transform.localPosition = new Vector3(0, -2 * menu.transform.childCount, 0);
            return row;
        }

        /// <summary>
        /// The first option becomes the default; an empty list would throw IndexOutOfRangeException
        /// on options[0].
        /// </summary>
        private static OptionObjectProvider Wrappers(GameObject row, params OptionWrapper[] options) =>
            GameScenes.Add<OptionObjectProvider>(row, ("defaultOption", options[0]), ("options", options.ToList()));

        /// <summary>
        /// Returns On then Off. optionId stays null for options that publish nothing under a
        /// feature id.
        /// </summary>
        private static OptionWrapper[] OnOff<T>(string optionId = null) where T : FeatureEnabledOption => new OptionWrapper[]
        {
            GameScenes.Asset<T>("On").SetField("featureEnabled", true).SetField("displayNameKey", "options.on").SetField("featureOptionID", optionId),
            GameScenes.Asset<T>("Off").SetField("featureEnabled", false).SetField("displayNameKey", "options.off").SetField("featureOptionID", optionId),
        };

        /// <summary>A rebind row for the jump binding: its buttons' inspector listeners start a rebind or reset it.</summary>
        private static (Button rebind, Button reset) RebindRow(int bindingIndex)
        {
            // Each call makes a new inactive row and a new PlayerControls, and activates the row
            // only after its fields and listeners are set.
            var row = GameScenes.Inactive("Rebind Jump");
            var ui = GameScenes.Add<RebindUi>(row, ("inputActionReference", InputActionReference.Create(new PlayerControls().Main.Jump)),
                ("bindingIndex", bindingIndex));
            var rebind = GameScenes.Child(row, "Rebind").AddComponent<Button>();
            var reset = GameScenes.Child(row, "Reset").AddComponent<Button>();
            rebind.onClick.AddListener(ui.Rebind);
            reset.onClick.AddListener(ui.ResetBinding);
            row.SetActive(true);
            return (rebind, reset);
        }

        private static bool Jumps(string control)
        {
            // Taps the control and steps once, then reads whether the jump input registered on
            // that step.
            InputDriver.Tap(control);
            EngineLoop.Step();
            return PlayerInput.Jump;
        }

        private static Resolution Size(int width, int height) => new() { width = width, height = height };
        /// <summary>
        /// The Label is the only TextMeshProUGUI in a choice row, and Value is the only one in a
        /// slider row.
        /// </summary>
        private static string Label(SelectOptionUI ui) => ui.GetComponentInChildren<TextMeshProUGUI>().text;
        private static string Display(SavedSlider slider) => slider.GetComponentInChildren<TextMeshProUGUI>().text;
        private static Button Arrow(SelectOptionUI ui, string side) => ui.transform.Find(side).GetComponent<Button>();
        private static void Select(Component ui) => EventSystem.current.SetSelectedGameObject(ui.gameObject);

        /// <summary>
        /// Sends the move straight to the selected object, the way a navigation key would reach it.
        /// </summary>
        private static void Move(MoveDirection direction) => ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject,
            new AxisEventData(EventSystem.current) { moveDir = direction }, ExecuteEvents.moveHandler);

        private static void Submit() => ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject,
            new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

        /// <summary>
        /// Delivers the click straight to the button, with no raycast and no change of selection.
        /// </summary>
        private static void Click(Button button) => ExecuteEvents.Execute(button.gameObject,
            new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }
}
