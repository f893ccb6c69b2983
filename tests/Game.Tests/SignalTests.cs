/*
 * Runs the signal system end to end inside a loaded level. Emitters such as buttons, trigger
 * zones, cyclers, repeaters and toggles feed SignalReceiver components, which combine their inputs
 * and drive ISignalResponse components such as doors, cables, sequences, portals and visual
 * effects. Each test builds its objects in the callback it passes to LoadLevel, then flips inputs
 * and advances simulated time with EngineLoop.RunFor or RunUntil. After that it checks positions,
 * material properties, recorded signals and sound events counted from AkSoundEngine.Posted.
 * Component fields are set by name through the tuples passed to GameScenes.Add and read back
 * through GetField, so those strings must match the components' field names.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Prinetix.Swaperoo;
using Prinetix.Swaperoo.SignalResponse;
using TMPro;
using TNRD;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;
using Event = AK.Wwise.Event;

namespace Game.Tests
{
    public class SignalTests : EngineTest
    {
        /// <summary>
        /// A point 2 units forward of the level spawn and 1.6 up; the button test places its button
        /// here and interacts with it without moving the player.
        /// </summary>
        private static readonly Vector3 Ahead = GameScenes.LevelSpawn + new Vector3(0, 1.6f, 2);

        /// <summary>Records every signal it is given.</summary>
        private class Record : MonoBehaviour, ISignalResponse
        {
            /// <summary>
            /// Kept in call order so a test can compare a whole sequence, such as true then false,
            /// and can see that a receiver reported nothing at all.
            /// </summary>
            public readonly List<bool> Signals = new();
            public void OnSignalResponseChanged(bool signal) => Signals.Add(signal);
        }

        /// <summary>A receiver of the given emitters (mode 0 none, 1 any, 2 all) driving the response.</summary>
        private static SignalReceiver Receiver(ISignalResponse response, int mode, params SignalEmitter[] emitters) =>
            GameScenes.Add<SignalReceiver>(new GameObject("Receiver"), ("signalEmitters", emitters), ("activationCondition", mode),
                ("response", new SerializableInterface<ISignalResponse>(response)));

        /// <summary>
        /// The tests rely on a new toggle starting off, so the first Toggle call switches it on.
        /// </summary>
        private static ToggleSignalEmitter Toggle() => new GameObject("Toggle").AddComponent<ToggleSignalEmitter>();

        private static MeshRenderer Renderer(GameObject go)
        {
            var renderer = go.AddComponent<MeshRenderer>();
            // The material has no shader; the tests only set and read its properties.
            renderer.sharedMaterial = new Material((Shader)null);
            return renderer;
        }

        /// <summary>
        /// Counts every post of the named event since the test began, so each expectation below is
        /// a running total, not a count for one step.
        /// </summary>
        private static int Posted(string name) => AkSoundEngine.Posted.Count(p => p.EventName == name);

        /// <summary>
        /// Reads the door's target field through GetField and returns the slab's position relative
        /// to the door, which starts at zero.
        /// </summary>
        private static Vector3 Local(PingPongAnimation door) => ((Transform)door.GetField("target")).localPosition;

        /// <summary>
        /// Builds a door whose child slab moves from its start to 2 units up, posting the open
        /// event going forward and the close event going back.
        /// </summary>
        private static PingPongAnimation Door()
        {
            var door = new GameObject("Door");
            var slab = GameScenes.Child(door, "Slab").transform;
            return GameScenes.Add<PingPongAnimation>(door, ("target", slab), ("endPosition", new Vector3(0, 2, 0)),
                ("forwardSoundEvent", new Event("Play_Door_Open")), ("backwardSoundEvent", new Event("Play_Door_Close")));
        }

        [Fact]
        public void PickUpOnAButtonPulsesItsSignalAndPressesTheButton()
        {
            SignalButton button = null;
            Transform cap = null;
            LoadLevel(() =>
            {
                var go = new GameObject("Button");
                go.transform.position = Ahead;
                go.AddComponent<BoxCollider>();
                button = GameScenes.Add<SignalButton>(go, ("pulseLength", 0.5f));
                cap = GameScenes.Child(go, "Cap").transform;
                var animation = GameScenes.Add<ButtonAnimation>(go, ("buttonTransform", cap), ("soundEvent", new Event("Play_Button")),
                    ("buttonPressedOffset", new Vector3(0, -0.05f, 0)));
                Receiver(animation, 1, button);
            });
            int interacted = 0;
            // Interacted is static, so the test replaces it with a counter to see exactly one
            // interaction from one key tap.
            SignalButton.Interacted = () => interacted++;
            var changes = new List<bool>();
            // Records every change so the pulse can be checked as one true followed by one false.
            button.SignalChanged += changes.Add;

            // Tapping E at spawn reaches the button placed straight ahead at Ahead.
            InputDriver.Tap("<Keyboard>/e");
            Assert.True(EngineLoop.RunUntil(() => button.Emitting, 1));
            Assert.Equal(1, interacted);
            Assert.Equal(1, Posted("Play_Button"));
            // The pressed offset is -0.05 on y, so a cap below -0.01 shows the press animation has
            // moved it.
            Assert.True(cap.localPosition.y < -0.01f);

            // Once the 0.5 pulse length has passed, the signal must end and the cap is expected
            // back at the button's own position.
            EngineLoop.RunFor(0.5f);
            Assert.False(button.Emitting);
            Assert.Equal(new[] { true, false }, changes);
            Assert.Equal(Ahead, cap.position);
        }

        [Fact]
        public void APressureZoneEmitsWhileTaggedCollidersStandInIt()
        {
            TriggerSignalEmitter zone = null;
            GameObject crate = null;
            var player = LoadLevel(() =>
            {
                var go = new GameObject("Zone");
                // The zone's centre is 3 ahead of spawn; its 2×1×2 trigger box spans 2 to 4
                // forward and -1 to 1 sideways.
                go.transform.position = GameScenes.LevelSpawn + new Vector3(0, 0.5f, 3);
                GameScenes.Trigger(go, new Vector3(2, 1, 2));
                var keyTag = GameScenes.Asset<ScriptableTag>("Key");
                zone = GameScenes.Add<TriggerSignalEmitter>(go, ("triggerTags", new[] { GameScenes.PlayerTag, keyTag }));
                crate = new GameObject("Crate");
                // At +0.8 sideways the tagged crate sits inside the box from the start.
                crate.transform.position = go.transform.position + new Vector3(0.8f, 0, 0);
                crate.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
                crate.AddComponent<Rigidbody>().isKinematic = true;
                GameScenes.Add<ScriptableTags>(crate, ("tags", new List<ScriptableTag> { keyTag }));
                // The untagged copy sits at -0.8, also inside the box, and must never count toward
                // emitting.
                var stone = Object.Instantiate(crate);
                stone.transform.position -= new Vector3(1.6f, 0, 0);
                Object.DestroyImmediate(stone.GetComponent<ScriptableTags>());
            });
            // The tagged crate is inside before anything subscribes, so the zone already emits and
            // no change is recorded for it.
            Assert.True(zone.Emitting);
            var changes = new List<bool>();
            zone.SignalChanged += changes.Add;

            InputDriver.Press("<Keyboard>/w");
            // Walk until the player passes 2.5 forward, which is inside the box's near edge at 2.
            Assert.True(EngineLoop.RunUntil(() => player.transform.position.z > GameScenes.LevelSpawn.z + 2.5f, 5));
            InputDriver.Release("<Keyboard>/w");
            // With the crate hidden, only the player keeps the zone on, so its state must not
            // change.
            crate.SetActive(false);
            EngineLoop.RunFor(0.1f);
            Assert.True(zone.Emitting);

            InputDriver.Press("<Keyboard>/s");
            // Backing out clears the last tagged collider; the single recorded false shows that
            // hiding the crate while the player stood inside caused no change.
            Assert.True(EngineLoop.RunUntil(() => !zone.Emitting, 5));
            Assert.True(player.transform.position.z < GameScenes.LevelSpawn.z + 2.5f);
            Assert.Equal(new[] { false }, changes);
            crate.SetActive(true);
            // Re-enabling the crate must switch the zone back on, and destroying it must switch it
            // off, so destruction counts as leaving.
            Assert.True(EngineLoop.RunUntil(() => zone.Emitting, 1));
            Object.Destroy(crate);
            Assert.True(EngineLoop.RunUntil(() => !zone.Emitting, 1));
        }

        [Fact]
        public void ACyclerFlipsOnItsPeriodAndPausesWhileItsInputIsOff()
        {
            SignalCycler always = null, gated = null;
            ToggleSignalEmitter input = null;
            LoadLevel(() =>
            {
                always = GameScenes.Add<SignalCycler>(new GameObject("Cycler"), ("period", 1f));
                input = Toggle();
                // Not always active and starting at true, this cycler should only advance its
                // period while its receiver passes an on signal.
                gated = GameScenes.Add<SignalCycler>(new GameObject("Gated"), ("alwaysActive", false), ("startValue", true));
                Receiver(gated, 1, input);
            });
            bool state = always.Emitting;
            // Waiting for one flip and then timing the next one measures a full 1 second period,
            // with a small margin for frame steps.
            Assert.True(EngineLoop.RunUntil(() => always.Emitting != state, 1.1f));
            float flipped = Time.time;
            Assert.True(EngineLoop.RunUntil(() => always.Emitting == state, 1.1f));
            Assert.InRange(Time.time - flipped, 0.99f, 1.03f);

            // Its input is still off, so two seconds later the gated cycler must still hold its
            // start value.
            EngineLoop.RunFor(2);
            Assert.True(gated.Emitting);
            // Worked timing: 0.6 s run, 2 s paused, then resume; if the pause keeps progress, only
            // 0.4 s remains before it flips.
            input.Toggle();
            EngineLoop.RunFor(0.6f);
            input.Toggle();
            EngineLoop.RunFor(2);
            Assert.True(gated.Emitting);
            input.Toggle();
            float resumed = Time.time;
            Assert.True(EngineLoop.RunUntil(() => !gated.Emitting, 1));
            // A precision of one decimal allows frame jitter around the expected 0.4 s.
            Assert.Equal(0.4f, Time.time - resumed, 1);
        }

        [Fact]
        public void ARepeaterReEmitsAfterItsDelayInTheDirectionsItsModeSaysAndShowsTheTimeLeft()
        {
            ToggleSignalEmitter input = null;
            SignalRepeater repeater = null, delayOn = null, delayOff = null;
            TMP_Text text = null;
            LoadLevel(() =>
            {
                input = Toggle();
                // With no mode set the repeater delays both directions; mode 1 delays only turning
                // on and mode 2 delays only turning off, as the asserts below show.
                repeater = GameScenes.Add<SignalRepeater>(new GameObject("Repeater"), ("delay", 1f));
                delayOn = GameScenes.Add<SignalRepeater>(new GameObject("DelayOn"), ("delay", 1f), ("mode", 1));
                delayOff = GameScenes.Add<SignalRepeater>(new GameObject("DelayOff"), ("delay", 1f), ("mode", 2));
                Receiver(repeater, 1, input);
                Receiver(delayOn, 1, input);
                Receiver(delayOff, 1, input);
                text = new GameObject("Label").AddComponent<TextMeshProUGUI>();
                // The label shows the plain repeater's time left with one decimal, and "0.0" while
                // nothing is pending.
                GameScenes.Add<SignalRepeaterVisuals>(text.gameObject, ("repeater", repeater), ("text", text));
            });
            Assert.Equal("0.0", text.text);

            input.Toggle();
            // Turning on passes straight through the mode 2 repeater, while mode 1 holds it back.
            Assert.False(delayOn.Emitting);
            Assert.True(delayOff.Emitting);
            EngineLoop.RunFor(0.5f);
            Assert.False(repeater.Emitting);
            // Half of the 1 second delay has passed, so 0.5 remains.
            Assert.Equal("0.5", text.text);
            // A further 0.55 s crosses the delay with a margin for frame steps.
            EngineLoop.RunFor(0.55f);
            Assert.True(repeater.Emitting);
            Assert.True(delayOn.Emitting);
            Assert.Equal("0.0", text.text);

            input.Toggle();
            Assert.False(delayOn.Emitting);
            Assert.True(delayOff.Emitting);
            // The delayed off has not arrived at 0.9 s but has by 1.05 s, for both the plain and
            // the mode 2 repeater.
            EngineLoop.RunFor(0.9f);
            Assert.True(repeater.Emitting);
            EngineLoop.RunFor(0.15f);
            Assert.False(repeater.Emitting);
            Assert.False(delayOff.Emitting);

            // A change back within the delay cancels the delayed one.
            input.Toggle();
            // Trace: on at 0, off at 0.3, on at 0.6. The off that mode 2 would give at 1.3 is
            // dropped, so it is still on at 1.4, and the on that mode 1 delays to 1.6 has not come
            // yet.
            EngineLoop.RunFor(0.3f);
            input.Toggle();
            EngineLoop.RunFor(0.3f);
            input.Toggle();
            EngineLoop.RunFor(0.8f);
            Assert.False(delayOn.Emitting);
            Assert.True(delayOff.Emitting);
        }

        [Fact]
        public void AReceiverCombinesItsEmittersAsItsModeSays()
        {
            ToggleSignalEmitter a = null, b = null;
            Record none = null, any = null, all = null;
            LoadLevel(() =>
            {
                a = Toggle();
                b = Toggle();
                var go = new GameObject("Responses");
                none = go.AddComponent<Record>();
                any = go.AddComponent<Record>();
                all = go.AddComponent<Record>();
                Receiver(none, 0, a, b);
                // The null entry in the emitter list is expected to be skipped without breaking
                // the any combination.
                Receiver(any, 1, a, null, b);
                Receiver(all, 2, a, b);
            });
            a.Toggle();
            Assert.Equal(new[] { true }, any.Signals);
            // With only one of two emitters on, the all receiver has nothing to report.
            Assert.Empty(all.Signals);
            b.Toggle();
            Assert.Equal(new[] { true }, all.Signals);
            // Both emitters go off in turn: any stays true until b drops and all falls when a
            // drops, so each reports exactly one false and no repeats.
            a.Toggle();
            b.Toggle();

            Assert.Equal(new[] { true }, none.Signals);
            Assert.Equal(new[] { true, false }, any.Signals);
            Assert.Equal(new[] { true, false }, all.Signals);
        }

        [Fact]
        public void ACableReceiverForwardsChangesAndTheCableShowsProgress()
        {
            ToggleSignalEmitter input = null;
            Cable cable = null;
            var errors = new List<string>();
            // Error logs are collected to check that a receiver with no emitter reports it.
            EngineLoop.Logged += (type, message) =>
            {
                if (type == LogType.Error)
                    errors.Add(message);
            };
            LoadLevel(() =>
            {
                input = Toggle();
                var go = new GameObject("Cable");
                Renderer(go);
                cable = GameScenes.Add<Cable>(go, ("animationDuration", 1f));
                GameScenes.Add<CableSignalReceiver>(go, ("signalEmitter", input), ("response", new SerializableInterface<ISignalResponse>(cable)));
                // This receiver has neither an emitter nor a response, which must produce the
                // error message checked below.
                GameScenes.Add<CableSignalReceiver>(new GameObject("Loose"));
            });
            Assert.Contains("[CableSignalReceiver] Signal Emitter is not set.", errors);
            // Read from the shared material, where the cable's progress is expected to be written.
            var material = cable.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal(0f, material.GetFloat("_EmissionProgress"));

            input.Toggle();
            EngineLoop.RunFor(0.5f);
            // Halfway through the 1 second duration, a wide range accepts any progress curve and
            // frame timing.
            Assert.InRange(material.GetFloat("_EmissionProgress"), 0.3f, 0.9f);
            EngineLoop.RunFor(0.55f);
            Assert.Equal(1f, material.GetFloat("_EmissionProgress"));

            input.Toggle();
            // Switching off runs the same duration backwards, ending exactly at 0.
            EngineLoop.RunFor(1.05f);
            Assert.Equal(0f, material.GetFloat("_EmissionProgress"));
        }

        [Fact]
        public void APingPongMovesForwardOnSignalAndBackOnOffWithSoundsAndVfx()
        {
            ToggleSignalEmitter input = null;
            PingPongAnimation door = null;
            MeshRenderer glow = null;
            ParticleSystem particles = null;
            LoadLevel(() =>
            {
                input = Toggle();
                door = Door();
                // The effect object is a child of the moving slab, so it travels with it.
                var fx = GameScenes.Child(((Transform)door.GetField("target")).gameObject, "Fx");
                glow = Renderer(fx);
                particles = fx.AddComponent<ParticleSystem>();
                GameScenes.Add<MoveableLevelGeometryVFX>(fx, ("filter", fx.AddComponent<MeshFilter>()), ("meshRenderer", glow),
                    ("particles", particles), ("startSoundEvent", new Event("Play_Move")), ("stopSoundEvent", new Event("Stop_Move")));
                Receiver(door, 1, input);
            });
            input.Toggle();
            // Mid-move, the open and move-start sounds have each posted once, particles emit,
            // _Moving is 1 and the slab is partway up.
            EngineLoop.RunFor(0.5f);
            Assert.Equal(1, Posted("Play_Door_Open"));
            Assert.Equal(1, Posted("Play_Move"));
            Assert.True(particles.isEmitting);
            Assert.Equal(1f, glow.material.GetFloat("_Moving"));
            Assert.InRange(Local(door).y, 0.5f, 1.5f);
            // By 1.3 s the move is over: the slab sits at the end, the stop sound has posted and
            // both effects are off.
            EngineLoop.RunFor(0.8f);
            Assert.Equal(new Vector3(0, 2, 0), Local(door));
            Assert.Equal(1, Posted("Stop_Move"));
            Assert.False(particles.isEmitting);
            Assert.Equal(0f, glow.material.GetFloat("_Moving"));

            // Reverse for 0.5 s, then go forward again for 0.2 s, so the slab turns around
            // partway.
            input.Toggle();
            EngineLoop.RunFor(0.5f);
            input.Toggle();
            EngineLoop.RunFor(0.2f);
            float turning = Local(door).y;
            // Resuming forward from the middle posts no second open sound.
            Assert.Equal(1, Posted("Play_Door_Open"));
            input.Toggle();
            // The final off starts from the turning point, so the slab only goes down from there;
            // these two runs back account for two close sounds and, with the first run, two stop
            // sounds.
            Assert.True(EngineLoop.RunUntil(() => Local(door) == Vector3.zero, 3));
            Assert.True(Local(door).y < turning);
            Assert.Equal(2, Posted("Play_Door_Close"));
            Assert.Equal(2, Posted("Stop_Move"));
        }

        [Fact]
        public void ARigidbodyPingPongMovesItsBodyInFixedSteps()
        {
            ToggleSignalEmitter input = null;
            Rigidbody body = null;
            LoadLevel(() =>
            {
                input = Toggle();
                var lift = new GameObject("Lift");
                // The lift sits 5 forward, so the body's end pose is its origin plus the end
                // offset, (0,3,5), turned 90° about y.
                lift.transform.position = new Vector3(0, 0, 5);
                body = GameScenes.Child(lift, "Platform").AddComponent<Rigidbody>();
                body.isKinematic = true;
                var animation = GameScenes.Add<RigidbodyPingPongAnimation>(lift, ("targetBody", body), ("endPosition", new Vector3(0, 3, 0)),
                    ("endRotation", new Vector3(0, 90, 0)));
                Receiver(animation, 1, input);
            });
            input.Toggle();
            EngineLoop.RunFor(1.05f);
            // Positions are compared within a millimetre, since they come from fixed physics
            // steps.
            Assert.True(Vector3.Distance(new Vector3(0, 3, 5), body.position) < 0.001f);
            Assert.Equal(90f, body.rotation.eulerAngles.y, 2);

            input.Toggle();
            EngineLoop.RunFor(1.05f);
            Assert.True(Vector3.Distance(new Vector3(0, 0, 5), body.position) < 0.001f);
        }

        [Fact]
        public void ASequencePlaysItsElementsInOrderAndBack()
        {
            ToggleSignalEmitter input = null;
            PingPongAnimation first = null, second = null;
            LoadLevel(() =>
            {
                input = Toggle();
                first = Door();
                second = Door();
                // The second element carries a 0.5 interval; the first has none.
                var elements = new List<AnimationSequence.SequenceElement>
                {
                    new() { Animation = first },
                    new() { Animation = second, Interval = 0.5f },
                };
                var sequence = GameScenes.Add<AnimationSequence>(new GameObject("Sequence"), ("elements", elements),
                    ("forwardSoundEvent", new Event("Play_Sequence")));
                Receiver(sequence, 1, input);
            });
            input.Toggle();
            // The sequence posts its forward sound as soon as the signal arrives.
            Assert.Equal(1, Posted("Play_Sequence"));
            // At 1.2 s the first door is done and the second has not moved; by 2.55 s the second
            // is done, which fits it starting 0.5 s after the first ends.
            EngineLoop.RunFor(1.2f);
            Assert.Equal(new Vector3(0, 2, 0), Local(first));
            Assert.Equal(Vector3.zero, Local(second));
            EngineLoop.RunFor(1.35f);
            Assert.Equal(new Vector3(0, 2, 0), Local(second));

            // Going back plays the elements in reverse: the second door returns before the first.
            input.Toggle();
            EngineLoop.RunFor(1.2f);
            Assert.Equal(Vector3.zero, Local(second));
            Assert.Equal(new Vector3(0, 2, 0), Local(first));
            EngineLoop.RunFor(1.35f);
            Assert.Equal(Vector3.zero, Local(first));
        }

        [Fact]
        public void AnimationsPlayAgainAfterBeingDisabledAndEnabled()
        {
            ToggleSignalEmitter input = null;
            PingPongAnimation door = null, element = null;
            AnimationSequence sequence = null;
            LoadLevel(() =>
            {
                input = Toggle();
                door = Door();
                element = Door();
                sequence = GameScenes.Add<AnimationSequence>(new GameObject("Sequence"),
                    ("elements", new List<AnimationSequence.SequenceElement> { new() { Animation = element } }));
                Receiver(door, 1, input);
                Receiver(sequence, 1, input);
            });
            // One full run out and back first, so both objects are at rest when they are disabled.
            input.Toggle();
            EngineLoop.RunFor(1.05f);
            input.Toggle();
            EngineLoop.RunFor(1.05f);
            // Disable and enable each animated object; the next signal must still carry both doors
            // to their end positions.
            foreach (var go in new[] { door.gameObject, sequence.gameObject })
            {
                go.SetActive(false);
                go.SetActive(true);
            }

            input.Toggle();
            EngineLoop.RunFor(1.05f);
            Assert.Equal(new Vector3(0, 2, 0), Local(door));
            Assert.Equal(new Vector3(0, 2, 0), Local(element));
        }

        [Fact]
        public void SimpleResponsesFollowTheSignal()
        {
            ToggleSignalEmitter input = null, toggled = null;
            GameObject bridge = null;
            MeshRenderer deco = null, emissive = null;
            int inactive = 0;
            var color = new Vector4(0.2f, 0.4f, 0.6f, 0f);
            LoadLevel(() =>
            {
                input = Toggle();
                toggled = Toggle();
                // The bridge starts inactive and is switched on by the activation response.
                bridge = GameScenes.Inactive("Bridge");
                Receiver(GameScenes.Add<GameObjectActivation>(new GameObject("Activation"), ("toActivate", new[] { bridge }),
                    ("voiceOverEvent", new Event("VO_Bridge"))), 1, input);
                deco = Renderer(new GameObject("Deco"));
                // Emission alpha starts at 0; on signal it goes to 1 with the colour kept, and
                // going off restores this value.
                deco.sharedMaterial.SetVector("_EmissionColor", color);
                Receiver(GameScenes.Add<DoorDecoAnimation>(deco.gameObject, ("meshRenderer", deco)), 1, input);
                emissive = Renderer(new GameObject("Emissive"));
                emissive.sharedMaterial.SetColor("_EmissionColor", Color.red);
                Receiver(GameScenes.Add<EmissionAnimationResponse>(emissive.gameObject, ("meshRenderer", emissive)), 1, input);
                var events = GameScenes.Add<SignalResponseEvent>(new GameObject("Events"));
                ((UnityEvent)events.GetField("OnSignalActive")).AddListener(toggled.Toggle);
                ((UnityEvent)events.GetField("OnSignalInactive")).AddListener(() => inactive++);
                Receiver(events, 1, input);
            });
            input.Toggle();
            EngineLoop.RunFor(0.5f);
            Assert.True(bridge.activeSelf);
            Assert.Equal(1, Posted("VO_Bridge"));
            Assert.Equal(new Vector4(0.2f, 0.4f, 0.6f, 1f), deco.material.GetVector("_EmissionColor"));
            Assert.Equal(1f, deco.material.GetFloat("_DissolveProgress"));
            Assert.Equal(Vector3.one * 1.4f, deco.transform.localScale);
            Assert.Equal(new Color(1, 0, 0, 1), emissive.material.GetColor("_EmissionColor"));
            Assert.True(toggled.Emitting);
            // OnSignalInactive must not fire when the signal turns on.
            Assert.Equal(0, inactive);

            input.Toggle();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(color, deco.material.GetVector("_EmissionColor"));
            Assert.Equal(0f, deco.material.GetFloat("_DissolveProgress"));
            Assert.Equal(Vector3.one, deco.transform.localScale);
            // Going off leaves the emissive colour's alpha at 0.4.
            Assert.Equal(0.4f, emissive.material.GetColor("_EmissionColor").a, 3);
            Assert.Equal(1, inactive);
            // Turning the input off does not deactivate the bridge.
            Assert.True(bridge.activeSelf);
            // On again: OnSignalActive toggles the second emitter back off, and the voice-over is
            // still counted only once.
            input.Toggle();
            Assert.False(toggled.Emitting);
            Assert.Equal(1, Posted("VO_Bridge"));
        }

        [Fact]
        public void AVoiceOverOneShotPlaysOnceAfterItsDelay()
        {
            ToggleSignalEmitter input = null;
            LoadLevel(() =>
            {
                input = Toggle();
                GameScenes.Add<SignalVoiceOverOneShot>(new GameObject("OneShot"), ("emitter", input),
                    ("voiceOverEvent", new Event("VO_Hint")), ("delay", 0.5f));
            });
            input.Toggle();
            // At 0.4 s of the 0.5 delay nothing has played; by 0.55 s it has played once.
            EngineLoop.RunFor(0.4f);
            Assert.Equal(0, Posted("VO_Hint"));
            EngineLoop.RunFor(0.15f);
            Assert.Equal(1, Posted("VO_Hint"));

            // Off and on again must not play it a second time.
            input.Toggle();
            input.Toggle();
            EngineLoop.RunFor(1);
            Assert.Equal(1, Posted("VO_Hint"));
        }

        [Fact]
        public void TheExitPortalOpensAndClosesOnSignal()
        {
            ToggleSignalEmitter input = null;
            GameObject portal = null, always = null;
            Animator animator = null;
            ParticleSystem vfx = null;
            LoadLevel(() =>
            {
                input = Toggle();
                // The level's own exit portal serves as the object this animation switches.
                portal = Object.FindObjectOfType<LevelEndPortal>().gameObject;
                var go = new GameObject("PortalAnimation");
                animator = go.AddComponent<Animator>();
                vfx = go.AddComponent<ParticleSystem>();
                var animation = GameScenes.Add<LevelExitPortalAnimation>(go, ("animator", animator), ("vfx", vfx),
                    ("portalFunctionality", portal), ("IsAlwaysActivated", false),
                    ("activateSoundEvent", new Event("Play_Portal_Open")), ("deactivateSoundEvent", new Event("Play_Portal_Close")));
                always = new GameObject("AlwaysOpen");
                always.SetActive(false);
                // This animation leaves IsAlwaysActivated at its default and drives a separate
                // object that starts inactive.
                var open = GameScenes.Add<LevelExitPortalAnimation>(new GameObject("AlwaysAnimation"), ("animator", animator),
                    ("portalFunctionality", always));
                Receiver(animation, 1, input);
                Receiver(open, 0, input);
            });
            // Before any signal the real portal is hidden, the animator is set to close instantly
            // and the always-open object is already active.
            Assert.False(portal.activeSelf);
            Assert.True(animator.GetBool("CloseInstant"));
            Assert.True(always.activeSelf);

            input.Toggle();
            Assert.True(portal.activeSelf);
            Assert.True(animator.GetBool("Open"));
            Assert.True(vfx.isEmitting);
            Assert.Equal(1, Posted("Play_Portal_Open"));

            input.Toggle();
            Assert.False(portal.activeSelf);
            Assert.False(animator.GetBool("Open"));
            Assert.False(vfx.isEmitting);
            // Two close sounds by now: one expected from the initial closed state and one from
            // this change; the always-open object stays active throughout.
            Assert.Equal(2, Posted("Play_Portal_Close"));
            Assert.True(always.activeSelf);
        }

        [Fact]
        public void AGeneratorVfxHandlesEachChangeOnceAfterBeingReEnabled()
        {
            TriggerSignalEmitter zone = null;
            GameObject key = null;
            MeshRenderer source = null;
            LoadLevel(() =>
            {
                var go = new GameObject("Generator");
                // The generator sits behind the spawn and its zone accepts only the Key tag, so
                // the player cannot set it off.
                go.transform.position = new Vector3(0, 0.5f, -5);
                GameScenes.Trigger(go, Vector3.one);
                var keyTag = GameScenes.Asset<ScriptableTag>("Key");
                zone = GameScenes.Add<TriggerSignalEmitter>(go, ("triggerTags", new[] { keyTag }));
                source = Renderer(GameScenes.Child(go, "Source"));
                GameScenes.Add<SignalGeneratorVFX>(source.gameObject, ("emitter", zone), ("energySourceRenderer", source),
                    ("activeSoundEvent", new Event("Play_Generator_On")), ("inactiveSoundEvent", new Event("Play_Generator_Off")));
                // The key starts inactive at the zone's centre, so making it active places it
                // inside the zone.
                key = GameScenes.Inactive("Key");
                key.transform.position = go.transform.position;
                key.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
                GameScenes.Add<ScriptableTags>(key, ("tags", new List<ScriptableTag> { keyTag }));
            });
            // Disabling and enabling the effect object before any change checks that each later
            // change still gives exactly one sound.
            source.gameObject.SetActive(false);
            source.gameObject.SetActive(true);

            key.SetActive(true);
            Assert.True(EngineLoop.RunUntil(() => zone.Emitting, 1));
            Assert.Equal(1, Posted("Play_Generator_On"));
            // _EnergyProgress reads 1 while the zone emits and 0 once it stops.
            Assert.Equal(1f, source.material.GetFloat("_EnergyProgress"));
            key.SetActive(false);
            Assert.True(EngineLoop.RunUntil(() => !zone.Emitting, 1));
            Assert.Equal(1, Posted("Play_Generator_Off"));
            Assert.Equal(0f, source.material.GetFloat("_EnergyProgress"));
        }
    }
}
