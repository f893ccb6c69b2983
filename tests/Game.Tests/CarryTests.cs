using System.Collections.Generic;
using Host;
using Prinetix.Swaperoo;
using TNRD;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Host.GameScenes;

namespace Game.Tests
{
    public class CarryTests : EngineTest
    {
        private const string PickUpKey = "<Keyboard>/e";
        /// <summary>Straight ahead of the spawned player's eyes, 2 m away.</summary>
        private static readonly Vector3 Ahead = LevelSpawn + new Vector3(0, 1.6f, 2);

        /// <summary>A floating box (no gravity until dropped) as a level would hold it, inactive until the caller is done.</summary>
        private static PortableObject Box(Vector3 position, float mass = 2)
        {
            var box = Inactive("Box");
            box.transform.position = position;
            box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            var body = box.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.mass = mass;
            return Add<PortableObject>(box, ("rigidbody", body), ("visualsGameObject", Child(box, "Visuals")),
                ("pickedUpPhysicMaterial", new PhysicMaterial()));
        }

        private static PortableObject ActiveBox(Vector3 position)
        {
            var box = Box(position);
            box.gameObject.SetActive(true);
            return box;
        }

        private static void PressPickUp()
        {
            InputDriver.Tap(PickUpKey);
            EngineLoop.RunFor(0.3f);
        }

        private static void Turn(float degrees)
        {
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
                glow = visual.AddComponent<MeshRenderer>();
                glow.sharedMaterial = new Material((Shader)null);
                Add<PortableObjectEmissionAnimation>(visual, ("meshRenderer", glow));
                box.gameObject.SetActive(true);
            });
            var picker = player.GetComponent<PortableObjectPicker>();
            var held = box.GetField("pickedUpPhysicMaterial");

            PressPickUp();
            Assert.True(box.IsPickedUp && picker.IsCarrying);
            Assert.True(Vector3.Distance(Ahead + new Vector3(0, 0, 0.5f), box.transform.position) < 0.01f);
            Assert.True(box.Rigidbody.mass < 0.001f && !box.Rigidbody.useGravity);
            Assert.Same(held, box.GetComponent<Collider>().material);
            Assert.Equal(1, EmissionAlpha(glow), 3);

            Turn(90);
            EngineLoop.RunFor(0.2f);
            Vector3 headRight = LevelSpawn + new Vector3(2.5f, 1.6f, 0);
            Assert.True(Vector3.Distance(headRight, box.transform.position) < 0.01f);
            Assert.Equal(90, box.transform.rotation.eulerAngles.y, 1);

            PressPickUp();
            Assert.False(box.IsPickedUp || picker.IsCarrying);
            Assert.Equal(2, box.Rigidbody.mass);
            Assert.Equal(Vector3.zero, box.Rigidbody.velocity);
            Assert.Null(box.GetComponent<Collider>().material);
            Assert.Equal(0.4f, EmissionAlpha(glow), 3);
            Assert.True(Vector3.Distance(headRight, box.transform.position) < 0.01f);
        }

        [Fact]
        public void ABoxHeldBackPastTheBreakDistanceIsDroppedAfterTheBreakTime()
        {
            PortableObject box = null;
            var player = LoadLevel(() => box = ActiveBox(Ahead));
            PressPickUp();
            // Something else holds the box in place (as a respawn rise would); the player turns away.
            box.Rigidbody.isKinematic = true;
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

            box.AddPickUpBlock(owner, PickUpBlock.StandardBlock);
            PressPickUp();
            Assert.False(box.IsPickedUp);
            // A block from the same owner replaces the first; a timed one ends by itself.
            box.AddPickUpBlock(owner, PickUpBlock.TimedBlock(1));
            EngineLoop.RunFor(0.5f);
            Assert.False(box.CanBeInteractedWith);
            EngineLoop.RunFor(0.6f);
            Assert.True(box.CanBeInteractedWith);

            box.AddPickUpBlock(owner, PickUpBlock.OneFrameBlock);
            Assert.False(box.CanBeInteractedWith);
            EngineLoop.Step();
            Assert.True(box.CanBeInteractedWith);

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
                range.radius = 10;
                range.isTrigger = true;
                Add<Sentry>(sentry, ("beamOrigin", sentry.transform), ("targetLayers", (LayerMask)(~0)), ("selfCollider", range));
            });
            PressPickUp();
            sentry.SetActive(true);
            EngineLoop.RunFor(0.3f);
            Assert.True(box.IsPickedUp);
            EngineLoop.RunFor(0.4f);
            Assert.False(box.IsPickedUp || player.GetComponent<PortableObjectPicker>().IsCarrying);

            decoy.transform.position += new Vector3(0, 0, -20);
            EngineLoop.RunFor(0.2f);
            PressPickUp();
            Assert.False(box.IsPickedUp);
            EngineLoop.RunFor(2.6f);
            PressPickUp();
            Assert.True(box.IsPickedUp);
        }

        [Fact]
        public void DisablingOrSwappingTheCarriedBoxForcesADrop()
        {
            PortableObject box = null, other = null;
            PortableSwapable swapable = null;
            var player = LoadLevel(() =>
            {
                box = Box(Ahead);
                swapable = Add<PortableSwapable>(box.gameObject, ("swapPositionTarget", box.Rigidbody),
                    ("portable", new SerializableInterface<IPortableObject>(box)));
                box.SetField("swapable", swapable);
                box.gameObject.SetActive(true);
                other = ActiveBox(LevelSpawn + new Vector3(2, 1.6f, 0));
                Add<Swapable>(other.gameObject, ("swapPositionTarget", other.Rigidbody));
            });
            var picker = player.GetComponent<PortableObjectPicker>();
            var beam = Inactive("SwapBeam");
            beam.AddComponent<SwapBeam>();
            Object.FindObjectOfType<SwapBeamVFX>().SetField("beamPrefab", beam.MakePrefab());
            PressPickUp();
            box.gameObject.SetActive(false);
            Assert.False(box.IsPickedUp || picker.IsCarrying);
            Assert.Equal(2, box.Rigidbody.mass);
            box.gameObject.SetActive(true);

            // Select the other box on the right, then pick up this one and select it too: they swap.
            Turn(90);
            InputDriver.Tap("<Mouse>/rightButton");
            EngineLoop.RunFor(0.1f);
            Turn(-90);
            PressPickUp();
            Assert.True(picker.IsCarrying);
            Vector3 heldAt = box.transform.position;
            InputDriver.Tap("<Mouse>/rightButton");
            Assert.True(EngineLoop.RunUntil(() => !picker.IsCarrying, 0.2f));
            Assert.False(box.IsPickedUp);
            Assert.False(box.CanBeInteractedWith);
            // The block outlasts the swap's own finalize step.
            Assert.True(EngineLoop.RunUntil(() => box.CanBeInteractedWith, 1));
            Assert.False(swapable.Swapping);
            Assert.True(Vector3.Distance(LevelSpawn + new Vector3(2, 1.6f, 0), box.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(heldAt, other.transform.position) < 0.01f);
        }
    }
}
