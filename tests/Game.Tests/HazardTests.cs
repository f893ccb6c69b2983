/*
 * Builds bombs, destructible walls, sentries and range indicators from plain GameObjects, wiring
 * each component's fields by name as a level would, then checks their behaviour inside a loaded
 * level. Each test passes a builder callback to LoadLevel so the objects exist in the level scene,
 * then advances time with EngineLoop and aims swaps with Click. The base class seeds Random with 1
 * so random-driven behaviour repeats from run to run. It collects error and exception logs for the
 * whole test and asserts there are none only after the engine has been reset.
 */
using System.Collections.Generic;
using System.Linq;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Host.GameScenes;
using Event = AK.Wwise.Event;

namespace Game.Tests
{
    /// <summary>
    /// Builders for bombs, walls and sentries as a level would hold them; a test fails if its run
    /// logged an error or exception.
    /// </summary>
    public abstract class HazardTest : EngineTest, System.IDisposable
    {
        /// <summary>
        /// Holds only error and exception messages; plain logs and warnings are ignored.
        /// </summary>
        private readonly List<string> errors = new();

        protected HazardTest()
        {
            EngineLoop.Logged += OnLogged;
            // A fixed seed gives UnityEngine.Random the same sequence on every run.
            Random.InitState(1);
        }

        private void OnLogged(LogType type, string message)
        {
            if (type == LogType.Exception || type == LogType.Error)
                errors.Add(message);
        }

        /// <summary>
        /// This hides the base Dispose, and the class names System.IDisposable again so that
        /// disposal calls this one. The reset runs before the assertion, so a failing test still
        /// leaves the engine fresh for the next one.
        /// </summary>
        public new void Dispose()
        {
            EngineLoop.Logged -= OnLogged;
            base.Dispose();
            Assert.Empty(errors);
        }

        /// <summary>A solid box (a wall, a blocker) at a position.</summary>
        protected static GameObject Box(string name, Vector3 position, Vector3 size)
        {
            // Unlike the inherited Box(Vector3), this object is active at once and carries only a
            // collider of the given size.
            var box = new GameObject(name);
            box.transform.position = position;
            box.AddComponent<BoxCollider>().size = size;
            return box;
        }

        /// <summary>A kinematic swapable of type T, swapping in 0.1 s.</summary>
        protected static T Swapable<T>(string name, Vector3 position) where T : Swapable
        {
            var box = Box(name, position, Vector3.one);
            var body = box.AddComponent<Rigidbody>();
            // Kinematic, so only the swap moves it; gravity and hits do not.
            body.isKinematic = true;
            // The settings asset gets no selection delay and a 0.1 s swap, which matches the 0.1 s
            // that Click waits after its tap.
            var settings = Asset<ObjectSwapSettings>("SwapSettings");
            settings.SelectDelay = 0;
            settings.Duration = 0.1f;
            return Add<T>(box, ("swapPositionTarget", body), ("VFXSettings", settings));
        }

        /// <summary>Fields every bomb needs: radius 4, every layer affected and blocking.</summary>
        protected static T Arm<T>(T bomb, float radius = 4) where T : Bomb =>
            bomb.SetField("effectRadius", radius).SetField("effectLayers", (LayerMask)~0)
                .SetField("blockingLayers", (LayerMask)~0).SetField("collider", bomb.GetComponent<Collider>());

        /// <summary>A swap-counter bomb with its animation and detonation visuals.</summary>
        protected static SwapCounterBomb CounterBomb(Vector3 position, int count, GameObject blast)
        {
            // Arm casts ~0 to LayerMask, which sets every bit, so all layers are affected and all
            // block. The counter starts at count, and the tests expect it to drop by one for each
            // swap involving the bomb.
            var bomb = Arm(Swapable<SwapCounterBomb>("CounterBomb", position)).SetField("startCounter", count);
            // The animation uses the bomb's own Animator, a ParticleSystem as the pump and the
            // TextMeshPro text of a "Count" child; the counter test reads all three back.
            bomb.SetField("bombAnimation", Add<BombAnimation>(bomb.gameObject, ("bomb", bomb),
                ("animator", bomb.gameObject.AddComponent<Animator>()), ("bombPump", bomb.gameObject.AddComponent<ParticleSystem>()),
                ("countSoundEvent", new Event("Play_Bomb_Count")), ("counterText", Child(bomb.gameObject, "Count").AddComponent<TMPro.TextMeshProUGUI>())));
            // This prefab reappears as "Blast(Clone)" when the bomb detonates.
            Add<BombDetonationVisuals>(bomb.gameObject, ("bomb", bomb), ("prefab", blast), ("soundEvent", new Event("Play_Bomb_Blast")));
            return bomb;
        }

        /// <summary>A wall of two pieces that toggles its emitter 1 s after a blast.</summary>
        protected static DestructibleWall Wall(string name, Vector3 position)
        {
            // The wall collider is 2 × 3 × 0.5; the two 1 m pieces sit at x offsets of ±0.5, so
            // together they span the same 2 m.
            var wall = Box(name, position, new Vector3(2, 3, 0.5f));
            foreach (var x in new[] { -0.5f, 0.5f })
            {
                var piece = Box("Piece", position + new Vector3(x, 0, 0), new Vector3(1, 3, 0.5f));
                piece.transform.SetParent(wall.transform);
                // Piece colliders start off, and the blast test expects them to be on afterwards
                // while the wall's own collider is off.
                piece.GetComponent<Collider>().enabled = false;
                piece.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                var body = piece.AddComponent<Rigidbody>();
                body.isKinematic = true;
                Add<ExplodingPiece>(piece, ("body", body), ("col", piece.GetComponent<Collider>()));
            }
            // Only the parent's collider is listed, so the pieces are not part of the wall's
            // collision.
            return Add<DestructibleWall>(wall, ("wallColliders", new[] { wall.GetComponent<Collider>() }),
                ("detonatedToggleSignalEmitter", wall.AddComponent<ToggleSignalEmitter>()),
                ("destroySoundEvent", new Event("Play_Wall_Destroy")));
        }

        /// <summary>A bossfight bomb prefab: a 0.3 m ball without gravity.</summary>
        protected static BossfightBomb FuseBomb()
        {
            // The bomb is built inactive and turned into a prefab, so a live bomb exists only
            // after Object.Instantiate.
            var ball = Inactive("FuseBomb");
            ball.AddComponent<SphereCollider>().radius = 0.3f;
            var body = ball.AddComponent<Rigidbody>();
            body.useGravity = false;
            // Armed with the default radius of 4; the rigidbody also acts as the swap target, so
            // the bomb can be swapped.
            Arm(Add<BossfightBomb>(ball, ("rigidbody", body), ("swapPositionTarget", body),
                ("warnFrequencyRtpc", new AK.Wwise.RTPC().SetField("name", "Bomb_Warn"))));
            return ball.MakePrefab().GetComponent<BossfightBomb>();
        }

        /// <summary>
        /// A sentry: a body box, a trigger sphere of the range (off until the test turns it on),
        /// sight blocked by layer 8, the beam by layer 9.
        /// </summary>
        protected static Sentry Sentry(Vector3 position, float range)
        {
            var turret = Box("Sentry", position, new Vector3(0.6f, 1, 0.6f));
            var sphere = turret.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = range;
            // The trigger starts disabled so the player cannot come into range while the level is
            // still loading; each test enables it when ready.
            sphere.enabled = false;
            var origin = Child(turret, "BeamOrigin");
            // The beam starts 0.6 m above the sentry's centre.
            origin.transform.localPosition = new Vector3(0, 0.6f, 0);
            // The mask 1 << 8 lets only layer 8 block sight and 1 << 9 lets only layer 9 block the
            // beam, while ~0 accepts any layer as a target; the cover test moves one box between
            // these layers.
            return Add<Sentry>(turret, ("beamOrigin", origin.transform), ("selfCollider", turret.GetComponent<BoxCollider>()),
                ("targetLayers", (LayerMask)~0), ("sightBlockingLayers", (LayerMask)(1 << 8)), ("beamBlockingLayers", (LayerMask)(1 << 9)));
        }

        /// <summary>Visuals for a sentry: head, laser, hit effect, animator, sparks and sounds.</summary>
        protected static SentryVisuals Visuals(Sentry sentry)
        {
            var go = sentry.gameObject;
            MeshRenderer Part(string name)
            {
                // Each part is a named child with a renderer on a null-shader material; the tests
                // later find "Laser" and "Hit" by name.
                var part = Child(go, name).AddComponent<MeshRenderer>();
                part.sharedMaterial = new Material((Shader)null);
                return part;
            }
            var head = Part("Head");
            var laser = Part("Laser");
            return Add<SentryVisuals>(go, ("sentry", sentry), ("SentryHead", head.transform), ("laserPivot", laser.transform),
                ("HitVFX", Child(go, "Hit").transform), ("glowingRenderer", new[] { head }), ("laserRenderer", new[] { laser }),
                ("animator", go.AddComponent<Animator>()), ("suppressionSparks", go.AddComponent<ParticleSystem>()),
                ("beamStartEvent", new Event("Play_Sentry_Beam")), ("stunStartEvent", new Event("Play_Sentry_Stun")));
        }

        /// <summary>Makes the player a sentry target at head height.</summary>
        protected static PlayerSentryTarget Target(FirstPersonController player, float killTime = 0.5f) =>
            Add<PlayerSentryTarget>(player.gameObject, ("sentryTargetPosition", player.CameraTarget), ("playerKillTime", killTime));

        /// <summary>
        /// Reads the private healthState field by name and casts it to the enum that the tests
        /// compare against.
        /// </summary>
        protected static PlayerStatus.HealthState Health(FirstPersonController player) =>
            (PlayerStatus.HealthState)player.GetComponent<PlayerStatus>().GetField("healthState");

        /// <summary>Aims the player's camera at the target, then clicks the object-swap button.</summary>
        protected static void Click(Component target)
        {
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            // Turns the camera straight at the target. Stepping one frame lets the rotation take
            // effect before the right-button tap, and the 0.1 s run covers the 0.1 s swap set in
            // Swapable.
            camera.SetRotation(Quaternion.LookRotation(target.transform.position - camera.transform.position));
            EngineLoop.Step();
            InputDriver.Tap("<Mouse>/rightButton");
            EngineLoop.RunFor(0.1f);
        }
    }

    /// <summary>Bombs, destructible walls and sentries in a level built the host's way.</summary>
    public class HazardTests : HazardTest
    {
        [Fact]
        public void SwapCounterBombCountsSwapsDownAndBlastsTheTargetsInSight()
        {
            // These locals capture the objects built inside the LoadLevel callback so they can be
            // used after loading.
            SwapCounterBomb bomb = null;
            Swapable cube = null;
            DestructibleWall wall = null, hidden = null;
            var blast = Inactive("Blast").MakePrefab();
            LoadLevel(() =>
            {
                cube = Swapable<Swapable>("Cube", new Vector3(10, 1.6f, 4));
                // The bomb is 3 m from the cube and starts with a counter of 2; Wall lies 2 m away
                // along z, inside radius 4 and in sight.
                bomb = CounterBomb(new Vector3(13, 1.6f, 4), 2, blast);
                wall = Wall("Wall", new Vector3(13, 1.6f, 6));
                // Hidden is 3.5 m from the bomb, inside the radius, but the layer-7 blocker at x
                // 15 stands between them, and Arm makes every layer block.
                hidden = Wall("Hidden", new Vector3(16.5f, 1.6f, 4));
                Box("Blocker", new Vector3(15, 1.6f, 4), new Vector3(0.2f, 3, 3)).layer = 7;
                var range = Child(bomb.gameObject, "Range");
                Add<BombRangeIndicatorMesh>(range, ("meshFilter", range.AddComponent<MeshFilter>()), ("bomb", bomb), ("raycastResolution", 8));
            });
            // Rays are cut at obstacles: one rim vertex reaches the full radius of 4, and another
            // stops at the blocker's near face, 15 - 0.1 - 13 = 1.9 m from the bomb.
            var rim = bomb.GetComponentInChildren<MeshFilter>().mesh.vertices;
            Assert.Equal(4, rim[5].magnitude, 3);
            Assert.Equal(1.9f, rim[1].magnitude, 3);
            var counts = new List<int>();
            bomb.CounterChanged += counts.Add;
            int walls = 0;
            wall.Destroyed += () => walls++;
            // Weighting the hidden wall by 10 means a total of 1 shows that only the wall in sight
            // was destroyed.
            hidden.Destroyed += () => walls += 10;

            // Swapping the cube and then the bomb is one swap, taking the counter from 2 to 1.
            Click(cube);
            Click(bomb);
            EngineLoop.RunFor(1);
            Assert.Equal(new[] { 1 }, counts);
            Assert.Equal("1", bomb.GetComponentInChildren<TMPro.TMP_Text>().text);
            Assert.True(bomb.GetComponent<Animator>().GetBool("Change"));
            Assert.True(bomb.GetComponent<ParticleSystem>().isPlaying);

            // The second swap, in the other order, takes the counter to 0, which detonates the
            // bomb and deactivates it.
            Click(bomb);
            Click(cube);
            EngineLoop.RunFor(1);
            Assert.Equal(new[] { 1, 0 }, counts);
            Assert.Equal(1, walls);
            Assert.True(bomb.GetComponent<Animator>().GetBool("Detonated"));
            Assert.False(bomb.gameObject.activeSelf);
            var effect = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Blast(Clone)");
            // The blast is expected at scale 8, twice the radius of 4.
            Assert.Equal(Vector3.one * 8, effect.transform.localScale);
        }

        [Fact]
        public void ABlastBreaksTheWallTogglesItsSignalLaterAndEndsTheWait()
        {
            DestructibleWall wall = null;
            var opened = Inactive("Opened");
            LoadLevel(() =>
            {
                wall = Wall("Wall", new Vector3(10, 1.5f, 5));
                var sequence = new GameObject("Sequence").AddComponent<LevelEventSequence>();
                Add<LevelEvent_WaitForWallDestruction>(Child(sequence.gameObject, "Wait"), ("destructibleWall", wall));
                Add<LevelEvent_SetActiveGameObject>(Child(sequence.gameObject, "Open"), ("targetActiveState", true), ("gameObjects", new[] { opened }));
            });
            var pieces = wall.GetComponentsInChildren<ExplodingPiece>();
            var emitter = wall.GetComponent<ToggleSignalEmitter>();
            // A fuse bomb 1.5 m in front of the wall on its -z side, detonating after 0.2 s.
            Object.Instantiate(FuseBomb(), new Vector3(10, 1.5f, 3.5f), Quaternion.identity).StartDetonationTimer(0.2f);

            // 0.6 s covers the fuse and the blast; the emitter has not toggled yet because the
            // toggle comes 1 s after the blast.
            EngineLoop.RunFor(0.6f);
            Assert.True(opened.activeSelf);
            Assert.False(wall.GetComponent<Collider>().enabled);
            Assert.False(emitter.Emitting);
            foreach (var piece in pieces)
            {
                Assert.True(piece.GetComponent<Collider>().enabled);
                // Each piece is expected to be pushed in +z, away from the bomb, and scaled to
                // 0.75.
                Assert.True(piece.GetComponent<Rigidbody>().velocity.z > 0);
                Assert.Equal(Vector3.one * 0.75f, piece.transform.localScale);
            }
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Wall_Destroy");

            EngineLoop.RunFor(1);
            Assert.True(emitter.Emitting);
            // A second blast at the same spot leaves the emitter on, and after 5 s every piece is
            // destroyed, which Unity's == null reports.
            Object.Instantiate(FuseBomb(), new Vector3(10, 1.5f, 3.5f), Quaternion.identity).StartDetonationTimer(0.1f);
            EngineLoop.RunFor(5);
            Assert.True(emitter.Emitting);
            Assert.All(pieces, piece => Assert.True(piece == null));
        }

        [Fact]
        public void ASentryKillsThePlayerWhoWalksIntoItsRange()
        {
            Sentry sentry = null;
            MeshFilter fan = null;
            var player = LoadLevel(() =>
            {
                sentry = Sentry(new Vector3(10, 1, -9), 6);
                Visuals(sentry);
                var range = Child(sentry.gameObject, "Range");
                fan = range.AddComponent<MeshFilter>();
                Add<SentryRangeIndicatorMesh>(range, ("meshFilter", fan), ("sentry", sentry), ("raycastResolution", 8));
                // The layer-7 obstruction's near face at x 12.75 is 2.75 m from the sentry at x
                // 10, inside the 2.6–2.8 window expected for one rim vertex; another vertex
                // reaches the full range of 6.
                Box("Obstruction", new Vector3(13, 1, -9), new Vector3(0.5f, 3, 3)).layer = 7;
            });
            // The range trigger is enabled only after the level is loaded; holding S then walks
            // the player back into range.
            sentry.GetComponent<SphereCollider>().enabled = true;
            Target(player);

            InputDriver.Press("<Keyboard>/s");
            Assert.True(EngineLoop.RunUntil(() => Health(player) == PlayerStatus.HealthState.Dead, 5));
            InputDriver.Release("<Keyboard>/s");

            var laser = sentry.transform.Find("Laser");
            Assert.True(laser.gameObject.activeSelf);
            // The "Hit" child is expected at the sentry's hit position, and the laser material's
            // length is expected above 1.
            Assert.Equal(sentry.HitPosition, sentry.transform.Find("Hit").position);
            Assert.True(laser.GetComponent<MeshRenderer>().material.GetFloat("_LaserLength") > 1);
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Sentry_Beam");

            var rim = fan.mesh.vertices;
            // A raycast resolution of 8 yields 9 rim vertices.
            Assert.Equal(9, rim.Length);
            Assert.Equal(6, rim[5].magnitude, 2);
            Assert.InRange(rim[1].magnitude, 2.6f, 2.8f);
        }

        [Fact]
        public void ACarriedCrateShieldsThePlayerUntilItOverheatsAndDrops()
        {
            Sentry sentry = null;
            PortableObject crate = null;
            var player = LoadLevel(() =>
            {
                sentry = Sentry(new Vector3(10, 1, 6), 7);
                // The crate at z 2 lies between the sentry at z 6 and the player, who is within
                // the sentry's range of 7.
                var box = Box("Crate", new Vector3(10, 1.6f, 2), Vector3.one);
                var body = box.AddComponent<Rigidbody>();
                body.useGravity = false;
                var look = box.AddComponent<MeshRenderer>();
                look.sharedMaterial = new Material((Shader)null);
                crate = Portable(box, body, box);
                Add<PortableObjectHeatVisuals>(box, ("meshRenderer", look), ("portableObject", crate));
            });
            Target(player);
            // E picks up the crate. It must still be held 0.3 s after the sentry turns on and
            // dropped by 0.8 s, with its heat strength at 1 and the player unhurt.
            InputDriver.Tap("<Keyboard>/e");
            EngineLoop.RunFor(0.5f);
            Assert.True(crate.IsPickedUp);

            sentry.GetComponent<SphereCollider>().enabled = true;
            EngineLoop.RunFor(0.3f);
            Assert.True(crate.IsPickedUp);
            EngineLoop.RunFor(0.5f);
            Assert.False(crate.IsPickedUp);
            Assert.Equal(1, crate.GetComponent<MeshRenderer>().material.GetFloat("_SentryHitStrength"));
            Assert.Equal(PlayerStatus.HealthState.Healthy, Health(player));
        }

        [Fact]
        public void SightBlockersHideThePlayerAndBeamBlockersStopTheBeam()
        {
            Sentry sentry = null;
            GameObject cover = null;
            var player = LoadLevel(() =>
            {
                sentry = Sentry(new Vector3(10, 1, 6), 7);
                // The cover spans z 2.9 to 3.1, between the sentry and the player; its layer
                // changes from one phase to the next.
                cover = Box("Cover", new Vector3(10, 1.5f, 3), new Vector3(2, 3, 0.2f));
                cover.layer = 8;
            });
            Target(player);
            sentry.GetComponent<SphereCollider>().enabled = true;
            // On layer 8 the sentry cannot see the player, so there is no damage and HitPosition
            // stays at zero.
            EngineLoop.RunFor(1);
            Assert.Equal(PlayerStatus.HealthState.Healthy, Health(player));
            Assert.Equal(Vector3.zero, sentry.HitPosition);

            // On layer 9 the beam stops at the cover's face nearest the sentry, z 3.1, so the
            // player stays healthy.
            cover.layer = 9;
            EngineLoop.RunFor(1);
            Assert.Equal(PlayerStatus.HealthState.Healthy, Health(player));
            Assert.Equal(3.1f, sentry.HitPosition.z, 3);

            // On layer 0 nothing blocks, and with the default 0.5 s kill time the player dies
            // within the second.
            cover.layer = 0;
            EngineLoop.RunFor(1);
            Assert.Equal(PlayerStatus.HealthState.Dead, Health(player));
        }

        [Fact]
        public void ABombStunsASentryForItsSuppressionTime()
        {
            Sentry sentry = null;
            var player = LoadLevel(() =>
            {
                sentry = Sentry(new Vector3(10, 1, 6), 7);
                Visuals(sentry);
                Add<SentryBombTarget>(sentry.gameObject, ("sentry", sentry), ("suppressionTime", 2f));
            });
            // A kill time of 3 s keeps the player in TakingDamage rather than dead through the
            // phases below.
            Target(player, 3);
            sentry.GetComponent<SphereCollider>().enabled = true;
            EngineLoop.RunFor(0.3f);
            Assert.Equal(PlayerStatus.HealthState.TakingDamage, Health(player));

            // The fuse bomb sits 1 m in front of the sentry, well inside radius 4, so the sentry
            // is suppressed for its 2 s.
            Object.Instantiate(FuseBomb(), new Vector3(10, 1, 5), Quaternion.identity).StartDetonationTimer(0.1f);
            EngineLoop.RunFor(0.6f);
            Assert.True(sentry.Suppressed);
            Assert.True(sentry.GetComponent<Animator>().GetBool("Surpressed"));
            Assert.True(sentry.GetComponent<ParticleSystem>().isPlaying);
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Sentry_Stun");
            Assert.False(sentry.transform.Find("Laser").gameObject.activeSelf);
            Assert.NotEqual(PlayerStatus.HealthState.TakingDamage, Health(player));

            // After the 2 s suppression time the sentry fires on the player again.
            EngineLoop.RunFor(2);
            Assert.False(sentry.Suppressed);
            Assert.Equal(PlayerStatus.HealthState.TakingDamage, Health(player));

            // A sentry removed while firing ends its beam on the player.
            Object.Destroy(sentry.gameObject);
            EngineLoop.RunFor(0.1f);
            Assert.NotEqual(PlayerStatus.HealthState.TakingDamage, Health(player));
        }

        [Fact]
        public void TheRangeDecalDrawsItsRaysCutAtObstacles()
        {
            // This original material is checked at the end and must still have no Base_Map
            // texture.
            var material = new Material((Shader)null);
            LoadLevel(() =>
            {
                var decal = new GameObject("Decal");
                decal.transform.position = new Vector3(4, 0.5f, -6);
                Add<SentryRangeIndicatorDecal>(decal, ("projector", Add<UnityEngine.Rendering.Universal.DecalProjector>(decal, ("m_Material", material))),
                    ("range", 4f), ("textureResolution", new Vector2Int(16, 16)), ("raycastResolution", 8));
                // The decal at x 4 has range 4; the obstacle's near face at x 6 is 2 m away, so
                // rays on that side stop at half the range.
                Box("Obstacle", new Vector3(6.5f, 0.5f, -6), new Vector3(1, 1, 4));
            });
            var texture = (Texture2D)Object.FindObjectOfType<UnityEngine.Rendering.Universal.DecalProjector>().material.GetTexture("Base_Map");
            var pixels = texture.GetRawTextureData<Color32>();
            // Pixels are row-major, so (x, y) sits at y × 16 + x, and "drawn" means fully opaque.
            bool Drawn(int x, int y) => pixels[y * 16 + x].a == 255;
            var edge = Enumerable.Range(0, 16);
            // Rays reach column 0 and row 15 somewhere, and pixel (11, 8) is drawn, but column 15
            // never is and the corner (0, 0) stays empty.
            Assert.Contains(edge, y => Drawn(0, y));
            Assert.Contains(edge, x => Drawn(x, 15));
            Assert.True(Drawn(11, 8));
            Assert.DoesNotContain(edge, y => Drawn(15, y));
            Assert.False(Drawn(0, 0));
            // The texture is applied exactly once, and it lands on the projector's material rather
            // than on the material created here.
            Assert.Equal(1, texture.appliedCount);
            Assert.Null(material.GetTexture("Base_Map"));
        }

        [Fact]
        public void ABombWhoseFuseEndsMidSwapBlastsFromWhereTheSwapTakesIt()
        {
            Swapable cube = null;
            DestructibleWall near = null;
            LoadLevel(() =>
            {
                cube = Swapable<Swapable>("Cube", new Vector3(12, 1.6f, 4));
                // Near is 1.5 m from the cube but about 4.3 m from the bomb's start at x 8,
                // outside the radius of 2 set below.
                near = Wall("Near", new Vector3(12, 1.5f, 5.5f));
            });
            var bomb = Arm(Object.Instantiate(FuseBomb(), new Vector3(8, 1.6f, 4), Quaternion.identity), 2);
            bool? swappingAtStart = null;
            // As soon as the bomb starts swapping it lights a 0.05 s fuse, shorter than the 0.1 s
            // swap.
            bomb.SwappingChanged += () =>
            {
                if (bomb.Swapping)
                    bomb.StartDetonationTimer(0.05f);
            };
            bomb.DetonationStarted += () => swappingAtStart = bomb.Swapping;
            bool blasted = false;
            near.Destroyed += () => blasted = true;

            Click(bomb);
            Click(cube);
            EngineLoop.RunFor(1);
            // Detonation is expected to wait until the swap ends, and the blast, now at the cube's
            // old place, reaches Near.
            Assert.False(swappingAtStart);
            Assert.True(blasted);
        }
    }
}
