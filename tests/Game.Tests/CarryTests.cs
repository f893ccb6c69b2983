/*
 * Checks carrying in a loaded test level through simulated keyboard and mouse input. The pick-up
 * key takes a box into a hold point before the camera and drops it again, and outlines follow the
 * aim. A drop is forced when the box is held back too long, when a sentry overheats it, when it is
 * deactivated or swapped, or when the player stands on it. Pick-up blocks and cool-downs refuse a
 * pick-up for a while. Respawners raise copies of an inactive template and replace them on a
 * signal, and further tests cover leaving the level zones and level events that wait for a
 * pick-up. Turn and PressPickUp drive the input and then run the engine, so each assertion comes
 * after the input has taken effect.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Prinetix.Swaperoo;
using TNRD;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Event = AK.Wwise.Event;
using static Host.GameScenes;

namespace Game.Tests
{
    public class CarryTests : EngineTest
    {
        private const string PickUpKey = "<Keyboard>/e";
        /// <summary>Straight ahead of the spawned player's eyes, 2 m away.</summary>
        private static readonly Vector3 Ahead = LevelSpawn + new Vector3(0, 1.6f, 2);

        private static MeshRenderer Renderer(GameObject gameObject)
        {
            var renderer = gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material((Shader)null);
            return renderer;
        }

        /// <summary>
        /// A respawner with its flash, and its template: a swapable box that (if asked) rises out of
        /// it and plays a sound when replaced.
        /// </summary>
        private static Respawner RespawnerWithBox(Vector3 position, bool rises = true)
        {
            var flash = new GameObject("Respawner");
            flash.transform.position = position;
            Add<RespawnerAnimation>(flash, ("baseRenderer", Renderer(flash)),
                ("wavesRenderer", Renderer(Child(flash, "Waves"))), ("vfx", flash.AddComponent<ParticleSystem>()),
                ("soundEvent", new Event("Play_Respawn")), ("emissionCurve", AnimationCurve.Linear(0, 0, 1, 1)));

            var box = Box(position + Vector3.up);
            // Only a rising box gets a renderer, and its bounds of 0.5 put its lowest point 0.25
            // below its centre. The rise test expects the copy to stop 0.25 above the floor, and
            // 0.5 above at double scale.
            if (rises)
            {
                var renderer = Renderer(box.gameObject);
                renderer.localBounds = new Bounds(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
                Add<RespawnObjectAnimation>(box.gameObject, ("swapableRigidbody", box.Rigidbody), ("meshRenderer", renderer));
            }
            var swapable = box.GetComponent<Swapable>();
            Add<RespawnAudioTrigger>(box.gameObject, ("respawnable", new SerializableInterface<IRespawnable>(swapable)),
                ("audioEvent", new Event("Play_Despawn")));
            // Activation comes after every component and field is in place; in Unity, AddComponent
            // on an active object runs Awake at once, before Add could set the fields.
            box.gameObject.SetActive(true);
            // The box itself is the respawner's template, which the respawn test finds inactive
            // after load.
            return Add<Respawner>(flash, ("respawnableTemplate", new SerializableInterface<IRespawnable>(swapable)));
        }

        private static bool WasPosted(string eventName) => AkSoundEngine.Posted.Any(e => e.EventName == eventName);

        private static GameObject Zone(Vector3 position, Vector3 size, ScriptableTag tag)
        {
            var zone = new GameObject("LevelZone");
            zone.transform.position = position;
            Trigger(zone, size);
            Add<ScriptableTags>(zone, ("tags", new List<ScriptableTag> { tag }));
            return zone;
        }

        private static void PressPickUp()
        {
            InputDriver.Tap(PickUpKey);
            // The 0.3 s run lets the tap's pick-up or drop take effect before the caller asserts.
            EngineLoop.RunFor(0.3f);
        }

        private static void Turn(float degrees)
        {
            // The delta lasts one frame and is then zeroed, so each call turns the view once. The
            // 90-degree checks rely on one unit of delta turning the view one degree.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(degrees, 0));
            EngineLoop.Step();
            InputDriver.SetValue("<Mouse>/delta", Vector2.zero);
            EngineLoop.Step();
        }

        private static float EmissionAlpha(MeshRenderer renderer) => renderer.material.GetColor("_EmissionColor").a;

        [Fact]
        public void PickUpCarriesTheBoxBeforeTheCameraAndTheNextPressDropsIt()
        {
            PortableObject box = null;
            MeshRenderer glow = null;
            var player = LoadLevel(() =>
            {
                box = Box(Ahead);
                var visual = Child(box.gameObject, "Glow");
                glow = Renderer(visual);
                Add<PortableObjectEmissionAnimation>(visual, ("meshRenderer", glow));
                box.gameObject.SetActive(true);
            });
            var picker = player.GetComponent<PortableObjectPicker>();
            var held = box.GetField("pickedUpPhysicMaterial");

            PressPickUp();
            Assert.True(box.IsPickedUp && picker.IsCarrying);
            // The hold point is 2.5 m before the eyes: Ahead is 2 m out, plus 0.5 in z.
            Assert.True(Vector3.Distance(Ahead + new Vector3(0, 0, 0.5f), box.transform.position) < 0.01f);
            // While held, the body is nearly massless and has no gravity, and the collider carries
            // the pickedUpPhysicMaterial read before the pick-up.
            Assert.True(box.Rigidbody.mass < 0.001f && !box.Rigidbody.useGravity);
            Assert.Same(held, box.GetComponent<Collider>().material);
            Assert.Equal(1, EmissionAlpha(glow), 3);

            // A 90-degree turn moves the hold point from (0, 1.6, 2.5) to (2.5, 1.6, 0) relative
            // to the spawn, and the box turns with it to yaw 90.
            Turn(90);
            EngineLoop.RunFor(0.2f);
            Vector3 headRight = LevelSpawn + new Vector3(2.5f, 1.6f, 0);
            Assert.True(Vector3.Distance(headRight, box.transform.position) < 0.01f);
            Assert.Equal(90, box.transform.rotation.eulerAngles.y, 1);

            // The drop restores mass 2, clears the velocity and the collider's material, and dims
            // the emission alpha from 1 to 0.4. The box stays where it was held.
            PressPickUp();
            Assert.False(box.IsPickedUp || picker.IsCarrying);
            Assert.Equal(2, box.Rigidbody.mass);
            Assert.Equal(Vector3.zero, box.Rigidbody.velocity);
            Assert.Null(box.GetComponent<Collider>().material);
            Assert.Equal(0.4f, EmissionAlpha(glow), 3);
            Assert.True(Vector3.Distance(headRight, box.transform.position) < 0.01f);
        }

        [Fact]
        public void AimingWithinReachOutlinesAButtonOrABoxUntilTheAimLeaves()
        {
            PortableObject box = null;
            GameObject outline = null;
            LoadLevel(() =>
            {
                box = ActiveBox(Ahead);
                var button = new GameObject("Button");
                button.transform.position = LevelSpawn + new Vector3(2, 1.6f, 0);
                button.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                outline = Child(button, "Outline");
                outline.SetActive(false);
                Add<SignalButton>(button, ("outlineVisual", outline));
            });
            var visuals = (GameObject)box.GetField("visualsGameObject");
            // After one frame the box straight ahead is aimed at, so its visuals move to the
            // Outlined layer while the button's outline stays off.
            EngineLoop.Step();
            Assert.Equal("Outlined", LayerMask.LayerToName(visuals.layer));
            Assert.False(outline.activeSelf);

            // Facing +x aims at the button 2 m to the right: its outline shows and the box's
            // visuals go back to Default. After the second turn the view faces -z and aims at
            // neither.
            Turn(90);
            Assert.True(outline.activeSelf);
            Assert.Equal("Default", LayerMask.LayerToName(visuals.layer));
            Turn(90);
            Assert.False(outline.activeSelf);
        }

        [Fact]
        public void ABoxHeldBackPastTheBreakDistanceIsDroppedAfterTheBreakTime()
        {
            PortableObject box = null;
            var player = LoadLevel(() => box = ActiveBox(Ahead));
            PressPickUp();
            // Something else holds the box in place (as a respawn rise would); the player turns away.
            box.Rigidbody.isKinematic = true;
            // Turning 180 degrees puts the hold point behind the player, far from the kinematic
            // box. It is still held 0.2 s later and dropped by 0.4 s, which brackets the break
            // time.
            Turn(180);
            EngineLoop.RunFor(0.2f);
            Assert.True(box.IsPickedUp);
            EngineLoop.RunFor(0.2f);
            Assert.False(box.IsPickedUp || player.GetComponent<PortableObjectPicker>().IsCarrying);
        }

        [Fact]
        public void PickUpBlocksRefuseThePickUpUntilTheyEnd()
        {
            PortableObject box = null;
            var player = LoadLevel(() => box = ActiveBox(Ahead));
            var owner = player.GetComponent<PortableObjectPicker>();

            // A standard block lasts until it is removed, so this pick-up is refused.
            box.AddPickUpBlock(owner, PickUpBlock.StandardBlock);
            PressPickUp();
            Assert.False(box.IsPickedUp);
            // A block from the same owner replaces the first; a timed one ends by itself.
            box.AddPickUpBlock(owner, PickUpBlock.TimedBlock(1));
            // The 1 s timed block still holds at 0.5 s and has ended by 1.1 s.
            EngineLoop.RunFor(0.5f);
            Assert.False(box.CanBeInteractedWith);
            EngineLoop.RunFor(0.6f);
            Assert.True(box.CanBeInteractedWith);

            // A one-frame block is in force at once and gone after a single step.
            box.AddPickUpBlock(owner, PickUpBlock.OneFrameBlock);
            Assert.False(box.CanBeInteractedWith);
            EngineLoop.Step();
            Assert.True(box.CanBeInteractedWith);

            // A standard block still holds after a whole second; only RemovePickUpBlock by the
            // same owner lets the next press succeed.
            box.AddPickUpBlock(owner, PickUpBlock.StandardBlock);
            EngineLoop.RunFor(1);
            box.RemovePickUpBlock(owner);
            PressPickUp();
            Assert.True(box.IsPickedUp);
        }

        [Fact]
        public void OverheatingInASentryBeamForcesADropAndBlocksPickUpForTheCoolDown()
        {
            PortableObject box = null;
            GameObject sentry = null, decoy = null;
            var player = LoadLevel(() =>
            {
                box = ActiveBox(Ahead);
                // A sentry ahead aims at a target behind the player; the carried box shields it.
                decoy = new GameObject("Decoy");
                decoy.transform.position = LevelSpawn + new Vector3(0, 1.6f, -1);
                decoy.AddComponent<BoxCollider>();
                Add<PlayerSentryTarget>(decoy, ("sentryTargetPosition", decoy.transform));
                sentry = Inactive("Sentry");
                sentry.transform.position = LevelSpawn + new Vector3(0, 1.6f, 6);
                var range = sentry.AddComponent<SphereCollider>();
                // The range trigger of radius 10 reaches the decoy 7 m away, and every layer is a
                // target, so the carried box in between takes the beam.
                range.radius = 10;
                range.isTrigger = true;
                Add<Sentry>(sentry, ("beamOrigin", sentry.transform), ("targetLayers", (LayerMask)(~0)), ("selfCollider", range));
            });
            PressPickUp();
            sentry.SetActive(true);
            // The box is still held 0.3 s after the sentry starts and has been dropped by 0.7 s.
            EngineLoop.RunFor(0.3f);
            Assert.True(box.IsPickedUp);
            EngineLoop.RunFor(0.4f);
            Assert.False(box.IsPickedUp || player.GetComponent<PortableObjectPicker>().IsCarrying);

            // Moving the decoy 20 m back puts it beyond the 10 m range. The press 0.2 s later is
            // refused and the one after another 2.6 s succeeds, which puts the end of the
            // cool-down between about 0.9 s and 3.8 s after the sentry started.
            decoy.transform.position += new Vector3(0, 0, -20);
            EngineLoop.RunFor(0.2f);
            PressPickUp();
            Assert.False(box.IsPickedUp);
            EngineLoop.RunFor(2.6f);
            PressPickUp();
            Assert.True(box.IsPickedUp);
        }

        [Fact]
        public void DisablingSwappingOrStandingOnTheCarriedBoxForcesADrop()
        {
            PortableObject box = null, other = null;
            PortableSwapable swapable = null;
            var player = LoadLevel(() =>
            {
                box = Box<PortableSwapable>(Ahead);
                // SetField returns the component, so the swapable is kept while its portable field
                // points at the PortableObject on the same object.
                swapable = box.GetComponent<PortableSwapable>().SetField("portable", new SerializableInterface<IPortableObject>(box));
                box.gameObject.SetActive(true);
                other = ActiveBox(LevelSpawn + new Vector3(2, 1.6f, 0));
            });
            var picker = player.GetComponent<PortableObjectPicker>();
            PressPickUp();
            // Deactivating the carried box drops it at once and restores its mass of 2.
            box.gameObject.SetActive(false);
            Assert.False(box.IsPickedUp || picker.IsCarrying);
            Assert.Equal(2, box.Rigidbody.mass);
            box.gameObject.SetActive(true);

            // Select the other box on the right, then pick up this one and select it too: they swap.
            Turn(90);
            // The right mouse button selects what is aimed at, here the other box on the right.
            InputDriver.Tap("<Mouse>/rightButton");
            EngineLoop.RunFor(0.1f);
            Turn(-90);
            PressPickUp();
            Assert.True(picker.IsCarrying);
            Vector3 heldAt = box.transform.position;
            // Selecting the carried box as the second of the pair starts the swap, which drops it
            // within 0.2 s and blocks pick-up.
            InputDriver.Tap("<Mouse>/rightButton");
            Assert.True(EngineLoop.RunUntil(() => !picker.IsCarrying, 0.2f));
            Assert.False(box.IsPickedUp);
            Assert.False(box.CanBeInteractedWith);
            // The block outlasts the swap's own finalize step.
            Assert.True(EngineLoop.RunUntil(() => box.CanBeInteractedWith, 1));
            Assert.False(swapable.Swapping);
            // The swap trades places: this box ends at the other's old spot, and the other box
            // ends where this one was held.
            Assert.True(Vector3.Distance(LevelSpawn + new Vector3(2, 1.6f, 0), box.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(heldAt, other.transform.position) < 0.01f);

            // Standing on the carried box (held fast where it is) drops it.
            Turn(90);
            // The box now stands at the other's old spot on the right, which the turn above faces,
            // so it is picked up again.
            PressPickUp();
            Assert.True(picker.IsCarrying);
            box.Rigidbody.isKinematic = true;
            // The player is placed 0.25 above the box's centre, standing on it.
            player.SetPositionAndRotation(box.transform.position + Vector3.up * 0.25f, Quaternion.identity);
            EngineLoop.RunFor(0.1f);
            Assert.False(box.IsPickedUp || picker.IsCarrying);
        }

        [Fact]
        public void ARespawnerSpawnsOnLoadAndASignalReplacesTheCopy()
        {
            Respawner respawner = null;
            Vector3 floor = LevelSpawn + new Vector3(3, 0, 4);
            LoadLevel(() =>
            {
                respawner = RespawnerWithBox(floor);
                var button = new GameObject("Button");
                button.transform.position = Ahead;
                button.AddComponent<BoxCollider>();
                // The button in front of the player sends a 0.1 s pulse to the receiver, whose
                // response is the respawner.
                var signal = Add<SignalButton>(button, ("pulseLength", 0.1f));
                Add<SignalReceiver>(button, ("signalEmitters", new List<SignalEmitter> { signal }),
                    ("activationCondition", 1), ("response", new SerializableInterface<ISignalResponse>(respawner)));
            });
            var template = (Swapable)((SerializableInterface<IRespawnable>)respawner.GetField("respawnableTemplate")).Value;
            // After load the template is inactive and a separate copy is rising, still respawning
            // and kinematic.
            Assert.False(template.gameObject.activeSelf);
            var first = Object.FindObjectsOfType<Swapable>().Single(s => s is not SwapablePlayer);
            Assert.True(first.Respawning && first.GetComponent<Rigidbody>().isKinematic);
            Assert.True(respawner.GetComponent<ParticleSystem>().isPlaying && WasPosted("Play_Respawn"));

            // The copy rises out of the respawner until its lowest point is on the floor, then physics takes over.
            EngineLoop.RunFor(1.5f);
            Assert.False(first.Respawning || first.GetComponent<Rigidbody>().isKinematic);
            Assert.Null(first.transform.parent);
            // Half of the 0.5 renderer bounds puts the resting centre 0.25 above the floor.
            Assert.True(Vector3.Distance(floor + new Vector3(0, 0.25f, 0), first.transform.position) < 0.01f);

            GameObject second = null;
            respawner.Spawned += copy => second = copy;
            // The template is scaled before the next spawn, so the new copy comes out twice the
            // size.
            template.transform.localScale = 2 * Vector3.one;
            // The pick-up key aimed at the button ahead presses it, and the pulse makes the
            // respawner replace the copy.
            PressPickUp();
            Assert.NotNull(second);
            Assert.NotSame(first.gameObject, second);
            Assert.True(WasPosted("Play_Despawn"));
            // The old copy is deactivated at once and destroyed within a second, after the despawn
            // sound.
            Assert.False(first.gameObject.activeSelf);
            EngineLoop.RunFor(1);
            Assert.True(first == null);
            Assert.True(second.activeSelf && template != null);
            // The doubled copy stops with its lowest point on the floor as well.
            EngineLoop.RunFor(0.1f);
            // At double scale the same bounds reach 0.5 below the centre.
            Assert.True(Vector3.Distance(floor + new Vector3(0, 0.5f, 0), second.transform.position) < 0.01f);
        }

        [Fact]
        public void ARespawnDeselectsAndDropsTheOldCopyWhichVanishesAtOnceWithoutADespawnAnimation()
        {
            Respawner respawner = null;
            // Without the rise, the copy appears at once and can be selected and carried right
            // away.
            var player = LoadLevel(() => respawner = RespawnerWithBox(Ahead, rises: false));
            var old = Object.FindObjectsOfType<Swapable>().Single(s => s is not SwapablePlayer);
            InputDriver.Tap("<Mouse>/rightButton");
            EngineLoop.RunFor(0.1f);
            var selection = Object.FindObjectOfType<SelectionMediator>();
            Assert.True(selection.IsSelected(old));
            PressPickUp();
            Assert.True(player.GetComponent<PortableObjectPicker>().IsCarrying);

            // The respawner is triggered directly rather than through a button.
            respawner.OnSignalResponseChanged(true);
            // One call deselects and deactivates the carried copy and ends the carry. The copy is
            // destroyed within 1.1 s, with no despawn animation.
            Assert.False(selection.IsSelected(old) || old.gameObject.activeSelf);
            Assert.True(old.Respawning);
            Assert.False(player.GetComponent<PortableObjectPicker>().IsCarrying);
            EngineLoop.RunFor(1.1f);
            Assert.True(old == null);
            var copy = Object.FindObjectsOfType<Swapable>().Single(s => s is not SwapablePlayer);
            Assert.True(Vector3.Distance(Ahead, copy.transform.position) < 0.01f);
        }

        [Fact]
        public void AnObjectLeavingEveryLevelZoneIsNoticedUnlessItIsRisingFromARespawner()
        {
            PortableObject box = null;
            GameObject level = null;
            var achievement = Asset<AchievementAsset>("ThrowOut");
            LoadLevel(() =>
            {
                var zoneTag = Asset<ScriptableTag>("LevelZone");
                // A 20 x 10 x 20 zone around the spawn and a 1 x 1 x 1 zone around the box share
                // the tag, so the box starts inside both.
                level = Zone(LevelSpawn, new Vector3(20, 10, 20), zoneTag);
                Zone(Ahead, new Vector3(1, 1, 1), zoneTag);
                box = ActiveBox(Ahead);
                Add<PortableObjectLevelZoneTarget>(box.gameObject, ("levelZoneTag", zoneTag), ("achievement", achievement));
                var respawner = RespawnerWithBox(LevelSpawn + new Vector3(3, 0, 4));
                var template = ((SerializableInterface<IRespawnable>)respawner.GetField("respawnableTemplate")).Value as Swapable;
                // The template's target is given its rise animation, which is what exempts a
                // rising copy.
                Add<PortableObjectLevelZoneTarget>(template.gameObject, ("levelZoneTag", zoneTag), ("achievement", achievement),
                    ("respawnAnimation", template.GetComponent<RespawnObjectAnimation>()));
            });
            // The big zone goes while the copy still rises and the box stands in the small one: nothing is noticed.
            level.transform.position += new Vector3(0, 100, 0);
            EngineLoop.RunFor(0.1f);
            // No SteamManager is how the test sees that no achievement was asked for.
            Assert.Null(Object.FindObjectOfType<SteamManager>());

            // The box falls out of the last zone: the achievement is asked of Steam, whose stand-in refuses and quits.
            box.Rigidbody.useGravity = true;
            Assert.True(EngineLoop.RunUntil(() => EngineLoop.QuitRequested, 2));
            Assert.NotNull(Object.FindObjectOfType<SteamManager>());
        }

        [Fact]
        public void LevelEventsWaitingForAPickUpFinishWhenItHappens()
        {
            GameObject done = null;
            Respawner respawner = null;
            LoadLevel(() =>
            {
                // Before the respawner, so the respawnable wait hears the spawn on load.
                var sequence = new GameObject("Sequence").AddComponent<LevelEventSequence>();
                var box = ActiveBox(Ahead);
                respawner = RespawnerWithBox(LevelSpawn + new Vector3(2, 1.6f, 0), rises: false);
                done = new GameObject("Done");
                done.SetActive(false);
                // The waits run in order: first the box, then the copy, and only then is Done
                // activated.
                Add<LevelEvent_WaitForPortablePickUp>(Child(sequence.gameObject, "WaitForBox"), ("portableObject", box));
                Add<LevelEvent_WaitForRespawnablePickUp>(Child(sequence.gameObject, "WaitForCopy"), ("respawner", respawner));
                Add<LevelEvent_SetActiveGameObject>(Child(sequence.gameObject, "Done"), ("targetActiveState", true),
                    ("gameObjects", new[] { done }));
            });
            // The first press satisfies the box wait; the second drops the box so the hands are
            // free for the copy.
            PressPickUp();
            PressPickUp();
            // A copy replaced during its wait: the wait follows the newest one.
            respawner.OnSignalResponseChanged(true);
            // The copy stands 2 m to the right, so the view turns to it. Only picking up this
            // newest copy activates Done.
            Turn(90);
            Assert.False(done.activeSelf);
            PressPickUp();
            Assert.True(done.activeSelf);
        }
    }
}
