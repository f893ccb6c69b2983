/*
 * Drives the swap mechanics end to end in a loaded level. Each test builds pillars, barriers and
 * effect objects inside the LoadLevel callback. It then presses mouse buttons through InputDriver,
 * turns the camera and advances EngineLoop time before asserting positions, selection state,
 * effects and posted sound events. Pillar and Barrier wire their components through GameScenes.Add
 * with field name/value pairs. Press and Turn each advance 0.1 s so the input is handled before
 * the next assertion, and Posted searches every event posted so far. Positions are checked within
 * 0.01 units because swaps glide over several frames rather than jumping.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class SwapTests : EngineTest
    {
        /// <summary>
        /// The left button performs player swaps and the right button marks objects for an object
        /// swap.
        /// </summary>
        private const string PlayerSwapKey = "<Mouse>/leftButton";
        private const string ObjectSwapKey = "<Mouse>/rightButton";

        /// <summary>A 1 x 2 x 1 pillar standing on the floor, its body its own transform, as a level's swapable would be.</summary>
        private static Swapable Pillar(string name, Vector3 floorPosition, bool playerSwapable = false, bool reswapable = false) =>
            Pillar<Swapable>(name, floorPosition, playerSwapable, reswapable);

        /// <summary>
        /// Centres the object one unit above floorPosition so the 2-unit-tall box rests on the
        /// floor, which is why the tests expect swapped pillars at a height of 1 above their floor
        /// spots. The body is kinematic so gravity leaves it standing. The Rigidbody and
        /// BoxCollider are handed in as the swap's position target and offset collider.
        /// </summary>
        private static T Pillar<T>(string name, Vector3 floorPosition, bool playerSwapable = false, bool reswapable = false) where T : Swapable
        {
            var pillar = new GameObject(name);
            pillar.transform.position = floorPosition + Vector3.up;
            var box = pillar.AddComponent<BoxCollider>();
            box.size = new Vector3(1, 2, 1);
            var body = pillar.AddComponent<Rigidbody>();
            body.isKinematic = true;
            return GameScenes.Add<T>(pillar, ("swapPositionTarget", body), ("swapOffsetCollider", box),
                ("playerSwapable", playerSwapable), ("reswapable", reswapable));
        }

        /// <summary>A barrier trigger standing on the floor, tagged as a barrier.</summary>
        private static T Barrier<T>(Vector3 floorPosition, Vector3 size) where T : Barrier
        {
            // The half-height lift puts the trigger's base on the floor, so a 2-high barrier is
            // centred at a height of 1. The tag list, trigger collider, ReliableTrigger and player
            // tag are all passed in as fields of T.
            var barrier = new GameObject(typeof(T).Name);
            barrier.transform.position = floorPosition + Vector3.up * (size.y / 2);
            GameScenes.Trigger(barrier, size);
            GameScenes.Add<ScriptableTags>(barrier, ("tags", new List<ScriptableTag> { GameScenes.BarrierTag }));
            return GameScenes.Add<T>(barrier, ("collider", barrier.GetComponent<BoxCollider>()),
                ("reliableTrigger", barrier.AddComponent<ReliableTrigger>()), ("playerTag", GameScenes.PlayerTag));
        }

        /// <summary>
        /// Each press advances 0.1 s, so two presses in a row are 0.1 s apart, and the select-delay
        /// test depends on that spacing.
        /// </summary>
        private static void Press(string key)
        {
            InputDriver.Tap(key);
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>Turns the camera by that many degrees of yaw through the mouse.</summary>
        private static void Turn(float degrees)
        {
            // The 0.1 s run lets the camera apply the delta. A positive turn faces the tests'
            // objects at positive x: 45 degrees from straight ahead looks at a pillar 5 to the
            // right and 5 ahead.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(degrees, 0));
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>
        /// Searches everything recorded in AkSoundEngine.Posted during the test, so it stays true
        /// once the event has fired.
        /// </summary>
        private static bool Posted(string eventName) => AkSoundEngine.Posted.Any(e => e.EventName == eventName);

        /// <summary>
        /// A is straight ahead and B at 45 degrees to the right. Marking both starts a swap that
        /// exchanges their places and empties the selection, while the Highlight child on A shows
        /// and voices the mark.
        /// </summary>
        [Fact]
        public void MarkingTwoObjectsSwapsThem()
        {
            Swapable a = null, b = null;
            MeshRenderer highlight = null;
            LoadLevel(() =>
            {
                a = Pillar("A", GameScenes.LevelSpawn + new Vector3(0, 0, 5));
                b = Pillar("B", GameScenes.LevelSpawn + new Vector3(5, 0, 5)).SetField("resetRigidbodyAfterSwap", true);
                b.GetComponent<Rigidbody>().drag = 2;
                var display = GameScenes.Child(a.gameObject, "Highlight");
                highlight = display.AddComponent<MeshRenderer>();
                highlight.sharedMaterial = new Material((Shader)null);
                GameScenes.Add<SelectListenerVFX>(display, ("selectableDisplay", highlight));
                GameScenes.Add<SwapableSelectionSfx>(display, ("selectEvent", new AK.Wwise.Event("Play_Select")),
                    ("deselectEvent", new AK.Wwise.Event("Play_Deselect")));
            });
            var selection = Object.FindObjectOfType<SelectionMediator>();
            Assert.False(highlight.enabled);

            Press(ObjectSwapKey);
            Assert.True(selection.IsSelected(a));
            Assert.True(highlight.enabled);
            Assert.True(Posted("Play_Select"));
            Turn(45);
            Press(ObjectSwapKey);
            // The second mark completes the pair, and the extra half second lets the glide finish
            // before the end positions are checked.
            EngineLoop.RunFor(0.5f);

            Assert.Equal(0, selection.SelectionCount);
            Assert.True(Posted("Play_Deselect"));
            Assert.False(highlight.enabled);
            // A ends at B's floor spot (5, 0, 5) plus its 1-unit centre height, and B ends at A's.
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(5, 1, 5), a.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(0, 1, 5), b.transform.position) < 0.01f);
            // Brought to rest after its swap, B keeps its own drag.
            Assert.Equal(2, b.GetComponent<Rigidbody>().drag);
        }

        /// <summary>
        /// The player glides toward the aimed pillar while the pillar glides to the player's
        /// starting spot. The camera effect widens the field of view during the move and restores
        /// it afterward.
        /// </summary>
        [Fact]
        public void PlayerSwapGlidesThePlayerToTheAimedObjectAndTheObjectToThePlayer()
        {
            Swapable pillar = null;
            var target = GameScenes.LevelSpawn + new Vector3(0, 0, 5);
            var player = LoadLevel(() => pillar = Pillar("Pillar", target, playerSwapable: true));
            var lens = Object.FindObjectOfType<PlayerSwapCameraEffects>().GetComponent<Cinemachine.CinemachineVirtualCamera>();
            float fieldOfView = lens.m_Lens.FieldOfView;

            Press(PlayerSwapKey);
            EngineLoop.RunFor(0.2f);
            // After 0.2 s the player is partway along z between spawn and the pillar at 5, not at
            // either end.
            Assert.InRange(player.transform.position.z, 0.5f, 4.5f);
            Assert.True(lens.m_Lens.FieldOfView > fieldOfView);
            EngineLoop.RunFor(1);

            Assert.True(Vector3.Distance(target, player.transform.position) < 0.01f);
            // The pillar takes the player's place at spawn plus its 1-unit centre height, while
            // the player stands on the pillar's floor spot.
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + Vector3.up, pillar.transform.position) < 0.01f);
            Assert.Equal(fieldOfView, lens.m_Lens.FieldOfView, 3);

            // Without the camera effects nothing hears the move's progress; the swap back still glides.
            Object.Destroy(lens.GetComponent<PlayerSwapCameraEffects>());
            // The pillar now stands at spawn behind the player, so a half turn aims at it for the
            // swap back.
            Turn(180);
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1.2f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);
        }

        [Fact]
        public void APlayerSwapIsRefusedForAnObjectMostlyAcrossASwapBarrier()
        {
            SwapBarrier barrier = null;
            Swapable pillar = null;
            // The barrier spans z 3.9 to 4.1 (4 ± 0.2 / 2). A 1-deep pillar at 4.3 spans 3.8 to
            // 4.8, so a thin slice lies in front of the barrier and the rest beyond it.
            var across = GameScenes.LevelSpawn + new Vector3(0, 0, 4.3f);
            var player = LoadLevel(() =>
            {
                barrier = Barrier<SwapBarrier>(GameScenes.LevelSpawn + new Vector3(0, 0, 4), new Vector3(10, 2, 0.2f));
                // A pillar at "across" shows its near face in front of the barrier; its centre lies beyond.
                Pillar("Plain", across);
                pillar = Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(6, 0, 1), playerSwapable: true);
            });
            // An object that does not allow player swaps is never swapped with.
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);

            // Swapped into the barrier, the pillar becomes one of its contacts.
            Press(ObjectSwapKey);
            // The player-swapable pillar at (6, 1) from spawn lies at atan(6 / 1) ≈ 80.54 degrees
            // of yaw. Marking it after Plain swaps the two, and turning back faces it at Plain's
            // old spot across the barrier.
            Turn(80.54f);
            Press(ObjectSwapKey);
            Turn(-80.54f);
            EngineLoop.RunFor(0.5f);
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            // The pillar now sits at Plain's old spot and the player has not moved, so that player
            // swap was refused.
            Assert.True(Vector3.Distance(across + Vector3.up, pillar.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);

            // With the barrier disabled the same player swap goes through and puts the player on
            // the floor spot across it.
            barrier.DisableBarrier();
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            Assert.True(Vector3.Distance(across, player.transform.position) < 0.01f);
        }

        [Fact]
        public void CrossingAnUnmarkBarrierStripsMarksAndBlocksPlayerSwapsFromInside()
        {
            Swapable pillar = null;
            var player = LoadLevel(() =>
            {
                pillar = Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(0, 0, 5), playerSwapable: true);
                // The unmark barrier is 2 deep at z -2.5 and spans -3.5 to -1.5, so backing up
                // with S until z < -2 puts the player inside it.
                Barrier<UnmarkBarrier>(GameScenes.LevelSpawn + new Vector3(0, 0, -2.5f), new Vector3(10, 2, 2));
            });
            var selection = Object.FindObjectOfType<SelectionMediator>();
            var handEffect = Object.FindObjectOfType<PlayerHandVFX>().GetComponent<ParticleSystem>();
            Press(ObjectSwapKey);
            Assert.True(selection.IsSelected(pillar));

            InputDriver.Press("<Keyboard>/s");
            Assert.True(EngineLoop.RunUntil(() => player.transform.position.z < -2, 3));
            InputDriver.Release("<Keyboard>/s");
            EngineLoop.RunFor(0.5f);
            Assert.Equal(0, selection.SelectionCount);
            Assert.True(handEffect.isPlaying);

            // The player swap aims ahead at the pillar from inside the barrier, and the player
            // staying at this position shows it was blocked.
            var inside = player.transform.position;
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            Assert.True(Vector3.Distance(inside, player.transform.position) < 0.01f);
        }

        [Fact]
        public void AMarkedObjectIsUnmarkedByAimingAtItAgainOnceTheDelayHasPassed()
        {
            Swapable pillar = null;
            LoadLevel(() => pillar = Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(0, 0, 5)));
            var selection = Object.FindObjectOfType<SelectionMediator>();

            Press(ObjectSwapKey);
            // Coming 0.1 s after the mark, this press is too soon to unmark, whereas the press
            // after a further 0.2 s does unmark.
            Press(ObjectSwapKey);
            Assert.True(selection.IsSelected(pillar));

            EngineLoop.RunFor(0.2f);
            Press(ObjectSwapKey);
            Assert.False(selection.IsSelected(pillar));
            // The select delay now holds it unmarked for a moment, too.
            Press(ObjectSwapKey);
            Assert.False(selection.IsSelected(pillar));
        }

        [Fact]
        public void ObjectsInARunningSwapCanNeitherBeMarkedNorSwappedWithThePlayer()
        {
            Swapable a = null;
            var player = LoadLevel(() =>
            {
                // The settings give a 0.5 s swap whose prepare and finalise curves are straight
                // lines, plus a 0.5 s select delay. They are set on A only, through its
                // VFXSettings field.
                var settings = GameScenes.Asset<ObjectSwapSettings>("SlowSwap");
                settings.SelectDelay = 0.5f;
                settings.Duration = 0.5f;
                settings.CurvePrepareSwap = settings.CurveFinalizeSwap = AnimationCurve.Linear(0, 0, 1, 1);
                a = Pillar("A", GameScenes.LevelSpawn + new Vector3(0, 0, 5), playerSwapable: true).SetField("VFXSettings", settings);
                Pillar("B", GameScenes.LevelSpawn + new Vector3(5, 0, 5));
            });
            var selection = Object.FindObjectOfType<SelectionMediator>();
            Press(ObjectSwapKey);
            Turn(45);
            Press(ObjectSwapKey);
            Turn(-45);
            // The pair is still mid-swap when the mark and the player swap below are pressed.
            EngineLoop.RunFor(0.2f);

            Press(ObjectSwapKey);
            Assert.False(selection.IsSelected(a));
            Press(PlayerSwapKey);
            // Three seconds lets the swap finish. A still reaches B's spot and the player never
            // moved, so neither press affected the running swap.
            EngineLoop.RunFor(3);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(5, 1, 5), a.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);
        }

        [Fact]
        public void ABombAboutToBlowOrALowBombWithAReswapableCannotBeMarked()
        {
            SwapCounterBomb spent = null, low = null;
            LoadLevel(() =>
            {
                Pillar("Reswapable", GameScenes.LevelSpawn + new Vector3(0, 0, 5), reswapable: true);
                spent = Pillar<SwapCounterBomb>("Spent", GameScenes.LevelSpawn + new Vector3(5, 0, 5)).SetField("startCounter", 0);
                low = Pillar<SwapCounterBomb>("Low", GameScenes.LevelSpawn + new Vector3(-5, 0, 5)).SetField("startCounter", 1);
            });
            var selection = Object.FindObjectOfType<SelectionMediator>();

            // Yaw 45 faces the spent bomb at x +5. Turning -45 faces the reswapable pillar
            // straight ahead, and a further -45 faces the low bomb at x -5.
            Turn(45);
            Press(ObjectSwapKey);
            Assert.False(selection.IsSelected(spent));
            Turn(-45);
            Press(ObjectSwapKey);
            // Only the reswapable pillar is marked; the spent bomb was refused.
            Assert.Equal(1, selection.SelectionCount);
            Turn(-45);
            Press(ObjectSwapKey);
            // Marking the low bomb would have made a pair and cleared the marks for a swap.
            Assert.Equal(1, selection.SelectionCount);
        }

        [Fact]
        public void ReswapableObjectsSwapBackAfterTheReswapTime()
        {
            Swapable a = null, b = null;
            LoadLevel(() =>
            {
                a = Pillar("A", GameScenes.LevelSpawn + new Vector3(0, 0, 5), reswapable: true);
                b = Pillar("B", GameScenes.LevelSpawn + new Vector3(5, 0, 5));
            });
            Press(ObjectSwapKey);
            Turn(45);
            Press(ObjectSwapKey);

            // At 9 s A is still in B's place, and by 11 s both are back where they started.
            EngineLoop.RunFor(9);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(5, 1, 5), a.transform.position) < 0.01f);
            EngineLoop.RunFor(2);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(0, 1, 5), a.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(5, 1, 5), b.transform.position) < 0.01f);
        }

        [Fact]
        public void SwapInputIsOffAfterTheLevelLoadsUntilTheDisablerTurnsItBackOn()
        {
            SwapInputDisabler disabler = null;
            var player = LoadLevel(() =>
            {
                Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(0, 0, 5), playerSwapable: true);
                disabler = new GameObject("SwapInputDisabler").AddComponent<SwapInputDisabler>();
                // Here the player's swap input is already off when the level sets the player up.
                ((Component)Object.FindObjectOfType<LevelSetup>().GetField("playerPrefab")).GetComponentInChildren<SwapInput>(true).enabled = false;
            });
            var crosshair = (UnityEngine.UI.Image)Object.FindObjectOfType<CrosshairAnimator>().GetField("crosshairImage");
            // The crosshair image stays hidden while swap input is off, and the player swap below
            // does nothing.
            Assert.False(crosshair.enabled);
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn, player.transform.position) < 0.01f);

            // Input returns after a one-second delay: still off at 0.9 s and on by 1.1 s. After
            // that, a player swap moves the player to the pillar's floor spot.
            disabler.EnableSwapInputDelayed(1);
            EngineLoop.RunFor(0.9f);
            Assert.False(crosshair.enabled);
            EngineLoop.RunFor(0.2f);
            Assert.True(crosshair.enabled);
            Press(PlayerSwapKey);
            EngineLoop.RunFor(1);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(0, 0, 5), player.transform.position) < 0.01f);
        }

        [Fact]
        public void TheSwapPowerButtonCollectsThePowerAndItsAchievementEndsAGameNotStartedThroughSteam()
        {
            GameObject button = null;
            SwapInputDisabler disabler = null;
            LoadLevel(() =>
            {
                disabler = new GameObject("SwapInputDisabler").AddComponent<SwapInputDisabler>();
                button = new GameObject("SwapPowerButton");
                // The button sits 2 ahead of spawn at the 1.6 eye height the beam tests also aim
                // at, so pressing E faces it.
                button.transform.position = GameScenes.LevelSpawn + new Vector3(0, 1.6f, 2);
                button.AddComponent<BoxCollider>();
                var collect = GameScenes.Add<SwapPowerCollectButton>(button, ("pulseLength", 0.1f),
                    ("visualEffect", button.AddComponent<UnityEngine.VFX.VisualEffect>()));
                var power = new GameObject("SwapPower");
                var burst = GameScenes.Child(power, "CollectBurst");
                burst.AddComponent<UnityEngine.VFX.Utility.VFXPropertyBinder>();
                burst.SetActive(false);
                var animation = GameScenes.Add<SwapPowerCollectionAnimation>(power, ("collectButton", button),
                    ("swapInputDisabler", disabler), ("collectableAnimator", power.AddComponent<Animator>()),
                    ("swapPowerCollect", burst.AddComponent<UnityEngine.VFX.VisualEffect>()),
                    ("achievement", GameScenes.Asset<AchievementAsset>("SwapPower")));
                // The receiver takes the collect button's signal and answers with the collection
                // animation as its response.
                GameScenes.Add<SignalReceiver>(power, ("signalEmitters", new List<SignalEmitter> { collect }), ("activationCondition", 1),
                    ("response", new TNRD.SerializableInterface<ISignalResponse>(animation)));
            });
            var hands = (Animator)Object.FindObjectOfType<PlayerHandAnimator>().GetField("animator");

            Press("<Keyboard>/e");

            Assert.False(button.activeSelf);
            Assert.True(hands.GetBool("CollectSwapPower"));
            Assert.True(Posted("Play_SwapPower_Collect"));
            // The disabler's waitRoutine is set, so its wait has begun.
            Assert.NotNull(disabler.GetField("waitRoutine"));
            // Steam refuses: the game was not started through it, so SteamManager quits before swap input returns.
            Assert.True(EngineLoop.QuitRequested);
            Assert.False(Object.FindObjectOfType<SwapInput>(true).enabled);
        }

        [Fact]
        public void MarkingFiresTheBeamTintsTheCrosshairAndLightsTheHand()
        {
            GameObject reswapIndicator = null, playerSwapIndicator = null;
            LoadLevel(() =>
            {
                var pillar = Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(0, 0, 5), playerSwapable: true);
                reswapIndicator = GameScenes.Child(pillar.gameObject, "ReswapIndicator");
                playerSwapIndicator = GameScenes.Child(pillar.gameObject, "PlayerSwapIndicator");
                GameScenes.Add<SwapableVisualIndicators>(pillar.gameObject, ("swapable", pillar),
                    ("reswapableIndicator", reswapIndicator), ("playerSwapIndicator", playerSwapIndicator));
                var wall = new GameObject("Wall");
                wall.transform.position = GameScenes.LevelSpawn + new Vector3(-5, 1, 5);
                wall.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            });
            var crosshair = (UnityEngine.UI.Image)Object.FindObjectOfType<CrosshairAnimator>().GetField("crosshairImage");
            var hands = Object.FindObjectOfType<PlayerHandVFX>();
            var beams = Object.FindObjectOfType<SwapBeamVFX>().transform;
            // The pillar is player-swapable but not reswapable, so only the player-swap indicator
            // is on, and aiming at a swapable gives a cyan crosshair.
            Assert.False(reswapIndicator.activeSelf);
            Assert.True(playerSwapIndicator.activeSelf);
            Assert.Equal(Color.cyan, crosshair.color);

            Press(ObjectSwapKey);
            EngineLoop.RunFor(0.3f);
            var line = beams.GetChild(0).GetComponentInChildren<LineRenderer>();
            Assert.True(line.positionCount > 1);
            // The beam runs from the hand to the pillar's near face at eye height, z 5 - 0.5 = 4.5
            // and y 1.6.
            Assert.Equal(hands.transform.position, line.GetPosition(0));
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(0, 1.6f, 4.5f), line.GetPosition(line.positionCount - 1)) < 0.01f);
            Assert.True(Posted("Play_Beam_Fire"));
            Assert.True(((Animator)hands.GetComponent<PlayerHandAnimator>().GetField("animator")).GetBool("Select"));
            // The hand's second shared material reports a _SelectedProgress of 1 after 0.3 s.
            Assert.Equal(1, hands.GetComponent<SkinnedMeshRenderer>().sharedMaterials[1].GetFloat("_SelectedProgress"));

            // A shot at something that cannot be swapped sparks where it hits.
            Turn(-45);
            // Facing the wall at x -5, which has no Swapable, turns the crosshair white.
            Assert.Equal(Color.white, crosshair.color);
            Press(ObjectSwapKey);
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "SwapBeamHit(Clone)");
            Assert.True(Posted("Play_Beam_Hit"));
            // Three seconds later every beam object under SwapBeamVFX has been removed.
            EngineLoop.RunFor(3);
            Assert.Equal(0, beams.childCount);
        }

        [Fact]
        public void AnUnmarkBeamSweepsItsParticlesBackFromTheTarget()
        {
            // The pillar stands 9 behind spawn, hence the half turn before marking.
            LoadLevel(() => Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(0, 0, -9)));
            Turn(180);
            Press(ObjectSwapKey);
            EngineLoop.RunFor(0.2f);
            // Counting the marking shot's particles lets the unmark shot's particles be taken as
            // the ones after them.
            int marked = BeamParticleDelays().Length;

            Press(ObjectSwapKey);

            var delays = BeamParticleDelays().Skip(marked).ToArray();
            int count = delays.Length;
            Assert.True(count > 2);
            // Mirrored from the marking shot: the point at the target fires first, the one at the hand last.
            Assert.Equal(0, delays[count - 1]);
            // Delays step by 0.1 / count from 0 at the target. With 5 points, the hand end gets 4
            // / 5 × 0.1 = 0.08.
            Assert.Equal((count - 1) / (float)count * 0.1f, delays[0], 4);
        }

        /// <summary>
        /// Reads the constant start delay of each spawned beam particle, in the order
        /// FindObjectsOfType returns them.
        /// </summary>
        private static float[] BeamParticleDelays() => Object.FindObjectsOfType<ParticleSystem>()
            .Where(p => p.name == "BeamParticle(Clone)").Select(p => p.main.startDelay.constant).ToArray();

        [Fact]
        public void BarriersRippleWhereTheBeamHitsAndWrapTheObjectsInside()
        {
            Swapable inside = null, outside = null;
            Barrier barrier = null;
            LoadLevel(() =>
            {
                // The barrier spans z 3.9 to 4.1. Inside, spanning 3.8 to 4.8, overlaps it and is
                // wrapped from the start, while Outside at (6, 1) is not.
                barrier = Barrier<Barrier>(GameScenes.LevelSpawn + new Vector3(0, 0, 4), new Vector3(10, 2, 0.2f));
                barrier.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                var feedback = GameScenes.Inactive("BarrierFeedback");
                feedback.AddComponent<MeshFilter>();
                feedback.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                GameScenes.Add<BarrierHitFeedback>(barrier.gameObject, ("objectSwapSettings", GameScenes.Asset<ObjectSwapSettings>("Swap")),
                    ("BarrierFeedback", feedback.MakePrefab()), ("soundEvent", new AK.Wwise.Event("Play_Barrier_Hit")));
                var wrapper = GameScenes.Inactive("Wrapper");
                var wrapRenderer = wrapper.AddComponent<MeshRenderer>();
                wrapRenderer.sharedMaterial = new Material((Shader)null);
                GameScenes.Add<BarrierWrapper>(wrapper, ("filter", wrapper.AddComponent<MeshFilter>()), ("meshRenderer", wrapRenderer));
                GameScenes.Add<BarrierWrapperManager>(barrier.gameObject, ("wrappingPrefab", wrapper.MakePrefab()),
                    ("reliableTrigger", barrier.GetComponent<ReliableTrigger>()));
                inside = Pillar("Inside", GameScenes.LevelSpawn + new Vector3(3, 0, 4.3f));
                outside = Pillar("Outside", GameScenes.LevelSpawn + new Vector3(6, 0, 1));
            });
            Assert.NotNull(inside.GetComponentInChildren<BarrierWrapper>());

            Press(ObjectSwapKey);
            var ripple = barrier.transform.GetChild(0).GetComponent<MeshRenderer>().material;
            // The straight-ahead beam hits the barrier's near face at z 4 - 0.1 = 3.9 and eye
            // height 1.6. A barrier hit ripples there instead of spawning a spark.
            Assert.Equal(new Vector4(10, 1.6f, 3.9f, 0), ripple.GetVector("_FeedbackPosition"));
            Assert.True(Posted("Play_Barrier_Hit"));
            Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "SwapBeamHit(Clone)");

            // 38.29 degrees aims at Inside, and another 42.25 brings the yaw to 80.54, atan(6 /
            // 1), facing Outside. The two are marked and swapped, so Inside leaves the barrier and
            // Outside enters it.
            Turn(38.29f);
            Press(ObjectSwapKey);
            Turn(42.25f);
            Press(ObjectSwapKey);
            EngineLoop.RunFor(1);
            Assert.Null(inside.GetComponentInChildren<BarrierWrapper>());
            Assert.NotNull(outside.GetComponentInChildren<BarrierWrapper>());
            // After a second the ripple child has been removed from the barrier.
            Assert.Equal(0, barrier.transform.childCount);
        }

        [Fact]
        public void AnObjectThatEnteredWhileTheWrappersWereOffLeavesWithoutAWrapper()
        {
            BarrierWrapperManager manager = null;
            Swapable pillar = null;
            LoadLevel(() =>
            {
                var barrier = Barrier<Barrier>(GameScenes.LevelSpawn + new Vector3(0, 0, 4), new Vector3(10, 2, 0.2f));
                var wrapper = GameScenes.Inactive("Wrapper");
                GameScenes.Add<BarrierWrapper>(wrapper, ("filter", wrapper.AddComponent<MeshFilter>()), ("meshRenderer", wrapper.AddComponent<MeshRenderer>()));
                manager = GameScenes.Add<BarrierWrapperManager>(barrier.gameObject, ("wrappingPrefab", wrapper.MakePrefab()),
                    ("reliableTrigger", barrier.GetComponent<ReliableTrigger>()));
                pillar = Pillar("Pillar", GameScenes.LevelSpawn + new Vector3(3, 0, 10));
            });
            var errors = new List<string>();
            // Collects every logged error and exception, so a failure in the manager's trigger
            // handling makes the test fail.
            EngineLoop.Logged += (type, message) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message); };

            // The pillar enters while the manager is disabled, so it gets no wrapper. It leaves
            // after the manager is back on, and that exit must log nothing and leave no wrapper.
            manager.enabled = false;
            pillar.transform.position = GameScenes.LevelSpawn + new Vector3(3, 1, 4);
            EngineLoop.RunFor(0.1f);
            manager.enabled = true;
            pillar.transform.position = GameScenes.LevelSpawn + new Vector3(3, 1, 10);
            EngineLoop.RunFor(0.1f);

            Assert.Empty(errors);
            Assert.Null(pillar.GetComponentInChildren<BarrierWrapper>());
        }
    }
}
