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
        private const string PlayerSwapKey = "<Mouse>/leftButton";
        private const string ObjectSwapKey = "<Mouse>/rightButton";

        /// <summary>A 1 x 2 x 1 pillar standing on the floor, its body its own transform, as a level's swapable would be.</summary>
        private static Swapable Pillar(string name, Vector3 floorPosition, bool playerSwapable = false, bool reswapable = false)
        {
            var pillar = new GameObject(name);
            pillar.transform.position = floorPosition + Vector3.up;
            var box = pillar.AddComponent<BoxCollider>();
            box.size = new Vector3(1, 2, 1);
            var body = pillar.AddComponent<Rigidbody>();
            body.isKinematic = true;
            return GameScenes.Add<Swapable>(pillar, ("swapPositionTarget", body), ("swapOffsetCollider", box),
                ("playerSwapable", playerSwapable), ("reswapable", reswapable));
        }

        private static void Press(string key)
        {
            InputDriver.Tap(key);
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>Turns the camera by that many degrees of yaw through the mouse.</summary>
        private static void Turn(float degrees)
        {
            InputDriver.SetValue("<Mouse>/delta", new Vector2(degrees, 0));
            EngineLoop.RunFor(0.1f);
        }

        private static bool Posted(string eventName) => AkSoundEngine.Posted.Any(e => e.EventName == eventName);

        [Fact]
        public void MarkingTwoObjectsSwapsThem()
        {
            Swapable a = null, b = null;
            MeshRenderer highlight = null;
            LoadLevel(() =>
            {
                a = Pillar("A", GameScenes.LevelSpawn + new Vector3(0, 0, 5));
                b = Pillar("B", GameScenes.LevelSpawn + new Vector3(5, 0, 5));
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
            EngineLoop.RunFor(0.5f);

            Assert.Equal(0, selection.SelectionCount);
            Assert.True(Posted("Play_Deselect"));
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(5, 1, 5), a.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(0, 1, 5), b.transform.position) < 0.01f);
        }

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
            Assert.InRange(player.transform.position.z, 0.5f, 4.5f);
            Assert.True(lens.m_Lens.FieldOfView > fieldOfView);
            EngineLoop.RunFor(1);

            Assert.True(Vector3.Distance(target, player.transform.position) < 0.01f);
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + Vector3.up, pillar.transform.position) < 0.01f);
            Assert.Equal(fieldOfView, lens.m_Lens.FieldOfView, 3);
        }
    }
}
