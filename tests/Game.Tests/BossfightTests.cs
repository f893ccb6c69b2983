using System.Collections.Generic;
using System.Linq;
using Prinetix.Swaperoo;
using TNRD;
using UnityEngine;
using Xunit;
using static Host.GameScenes;
using Event = AK.Wwise.Event;

namespace Game.Tests
{
    /// <summary>The boss fight: bomb rain, the bomb thrower, bossfight bombs and sentries, and the eye.</summary>
    public class BossfightTests : HazardTest
    {
        /// <summary>A lever whose signal (any emitter on) drives the response.</summary>
        private static ToggleSignalEmitter Lever(ISignalResponse response)
        {
            var lever = new GameObject("Lever").AddComponent<ToggleSignalEmitter>();
            // The receiver sits on the lever's own object and lists the lever as its only emitter,
            // so each Toggle switches the response on or off.
            Add<SignalReceiver>(lever.gameObject, ("signalEmitters", new List<SignalEmitter> { lever }), ("activationCondition", 1),
                ("response", new SerializableInterface<ISignalResponse>(response)));
            return lever;
        }

        /// <summary>
        /// Rain over a flat 6 x 6 area at height 8: waves of three spawns, 0.5 s apart, 2 s between
        /// waves; of two prefabs only the second has weight.
        /// </summary>
        private static ToggleSignalEmitter Rain()
        {
            var area = new GameObject("RainArea");
            area.transform.position = new Vector3(10, 8, 0);
            var collider = area.AddComponent<MeshCollider>();
            // A flat 6 x 0 x 6 bounds centred on (10, 8, 0) keeps every spawn within x 7..13 and z
            // -3..3 at height 8, as the rain test asserts.
            collider.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(6, 0, 6)) };
            collider.isTrigger = true;
            // Weights 0 and 1 with a cumulative weight of 1 leave only the second prefab, renamed
            // Heavy, to be chosen, so every bomb is named Heavy(Clone).
            var prefabs = new[] { 0f, 1f }.Select(weight => new BombRain.WeightedPrefab { Prefab = FuseBomb(), Weight = weight }).ToList();
            prefabs[1].Prefab.name = "Heavy";
            return Lever(Add<BombRain>(new GameObject("BombRain"), ("bombPrefabs", prefabs), ("cumulativeWeight", 1f),
                ("spawnArea", collider), ("spawnsPerWave", 3), ("spawnCooldown", 0.5f), ("spawnCooldownVariance", 0f),
                ("waveCooldown", 2f), ("waveCooldownVariance", 0f), ("chanceToSpawnOnPlayer", 0f),
                ("spawnOnPlayerPositionVariance", 0f), ("detonationDelay", 20f)));
        }

        private static BossfightBomb[] Bombs() => Object.FindObjectsOfType<BossfightBomb>();

        [Fact]
        public void BombRainDropsWavesOfWeightedTimedBombsOverItsAreaOrInFrontOfThePlayer()
        {
            ToggleSignalEmitter lever = null;
            LoadLevel(() => lever = Rain());
            lever.Toggle();
            // Counts are read 1.2 s, 3.2 s and 3.7 s after the toggle. The first wave is under way
            // by the first reading, and the second wave must begin between the second and the
            // third.
            EngineLoop.RunFor(1.2f);
            int firstWave = Bombs().Length;
            Assert.InRange(firstWave, 3, 9);
            foreach (var bomb in Bombs())
            {
                Assert.Equal("Heavy(Clone)", bomb.name);
                Assert.Equal(8, bomb.transform.position.y, 3);
                Assert.InRange(bomb.transform.position.x, 7, 13);
                Assert.InRange(bomb.transform.position.z, -3, 3);
                Assert.InRange(AkSoundEngine.GetRTPCValue("Bomb_Warn", bomb.gameObject), 0.7f, 1);
            }

            EngineLoop.RunFor(2);
            Assert.Equal(firstWave, Bombs().Length);
            EngineLoop.RunFor(0.5f);
            Assert.True(Bombs().Length > firstWave);
            // After the lever goes off at 3.7 s, one more second is allowed for a spawn already
            // under way. The count must then hold still for 1.5 s, three spawn cooldowns long.
            lever.Toggle();
            EngineLoop.RunFor(1);
            int stopped = Bombs().Length;
            EngineLoop.RunFor(1.5f);
            Assert.Equal(stopped, Bombs().Length);

            // Rain sure to fall on the player drops its bombs right in front of them.
            var earlier = Bombs();
            Object.FindObjectOfType<BombRain>().SetField("chanceToSpawnOnPlayer", 1f);
            lever.Toggle();
            Assert.True(EngineLoop.RunUntil(() => Bombs().Length > earlier.Length, 3));
            // With no position variance, every bomb of these waves lands on the same point, at the
            // area's height of 8.
            Assert.All(Bombs().Except(earlier), bomb => Assert.Equal(new Vector3(10, 8, 3), bomb.transform.position));
        }

        [Fact]
        public void TheThrowerThrowsBombsAtThePlayerUntilStopped()
        {
            BombThrower thrower = null;
            ToggleSignalEmitter lever = null;
            LoadLevel(() =>
            {
                var hand = new GameObject("Thrower");
                hand.transform.position = new Vector3(10, 2, 9);
                // throwDelay 0.5 holds each bomb before the throw, and bombDetonationTime 10 keeps
                // thrown bombs alive through the whole test.
                thrower = Add<BombThrower>(hand, ("bombPrefab", FuseBomb()), ("throwDelay", 0.5f), ("spawnCooldown", 1f),
                    ("bombDetonationTime", 10f), ("throwSoundEvent", new Event("Play_Throw")));
                lever = Lever(thrower);
            });
            lever.Toggle();
            // At 0.3 s the bomb is still held with no velocity; by 0.7 s the 0.5 s delay has
            // passed and it has been thrown.
            EngineLoop.RunFor(0.3f);
            var first = Bombs().Single();
            Assert.Equal(Vector3.zero, first.Rigidbody.velocity);
            EngineLoop.RunFor(0.4f);
            // The expected throw is 10 m/s at 20 degrees above the horizontal toward -z: (0, 10
            // sin 20°, -10 cos 20°), about (0, 3.42, -9.40).
            var angle = 20 * Mathf.Deg2Rad;
            Assert.True(Vector3.Distance(new Vector3(0, Mathf.Sin(angle), -Mathf.Cos(angle)) * 10, first.Rigidbody.velocity) < 0.01f);
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Throw");

            // Switched off after the throw, the thrower makes no new bomb in 1.5 s, longer than
            // its 1 s cooldown, and the thrown bomb lives on.
            lever.Toggle();
            EngineLoop.RunFor(1.5f);
            Assert.True(first != null);
            Assert.Single(Bombs());

            lever.Toggle();
            EngineLoop.RunFor(0.2f);
            var held = Bombs().Single(bomb => bomb != first);
            // Switched off 0.2 s into a new hold, before the 0.5 s throw delay, the thrower
            // removes the held bomb instead of throwing it.
            lever.Toggle();
            EngineLoop.RunFor(1.5f);
            Assert.True(held == null);
            Assert.Equal(new[] { first }, Bombs());
        }

        [Fact]
        public void ABombTouchingThePlayerWarnsAndDetonatesAfterThePlayersDelay()
        {
            var player = LoadLevel();
            // The delay on contact is set on the player's bomb target component, not on the bomb.
            Add<PlayerBombTarget>(player.gameObject, ("collisionDetonationDelay", 0.5f));
            var bomb = Object.Instantiate(FuseBomb(), new Vector3(10, 1, 0.6f), Quaternion.identity);
            bomb.SetField("warnSoundStartEvent", new Event("Play_Bomb_Warn"));

            // At 0.3 s into the player's 0.5 s delay the player is unhurt and the warning value
            // lies between 0.3 and 0.7. By 0.9 s the delay has run out and the player is dead.
            EngineLoop.RunFor(0.3f);
            Assert.Equal(PlayerStatus.HealthState.Healthy, Health(player));
            Assert.InRange(AkSoundEngine.GetRTPCValue("Bomb_Warn", bomb.gameObject), 0.3f, 0.7f);
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Bomb_Warn");
            EngineLoop.RunFor(0.6f);
            Assert.Equal(PlayerStatus.HealthState.Dead, Health(player));
        }

        [Fact]
        public void ABossfightSentryAppearsAndOpensFireAfterItsSpawnAnimation()
        {
            Sentry sentry = null;
            var player = LoadLevel(() =>
            {
                // The sentry starts disabled, inactive and at zero scale, so the BossfightSentry
                // added below drives its appearance once the object is activated after load.
                sentry = Sentry(new Vector3(10, 1, 6), 7);
                sentry.enabled = false;
                sentry.gameObject.SetActive(false);
                sentry.transform.localScale = Vector3.zero;
                var look = sentry.gameObject.AddComponent<MeshRenderer>();
                look.sharedMaterial = new Material((Shader)null);
                var spawn = Asset<ObjectSwapSettings>("BossSpawn");
                // A 0.5 s spawn with a linear finalize curve. The test reads the state at 0.6 s,
                // just after the spawn, and at 1.2 s, after the 1 s activation delay.
                spawn.Duration = 0.5f;
                spawn.CurveFinalizeSwap = AnimationCurve.Linear(0, 0, 1, 1);
                Add<BossfightSentry>(sentry.gameObject, ("ActivationDelay", 1f), ("sentry", sentry),
                    ("sentryCollider", sentry.GetComponent<SphereCollider>()), ("BossSpawnSettings", spawn), ("visualMeshRenderers", new[] { look }));
            });
            Target(player, 3);
            sentry.gameObject.SetActive(true);
            EngineLoop.RunFor(0.6f);
            // Full scale and a swap progress of 0 mark the finished spawn, but the sentry stays
            // disabled and the player unhurt until the activation delay has run out.
            Assert.Equal(Vector3.one, sentry.transform.localScale);
            Assert.Equal(0, sentry.GetComponent<MeshRenderer>().material.GetFloat("_SwapProgress"));
            Assert.False(sentry.enabled);
            Assert.Equal(PlayerStatus.HealthState.Healthy, Health(player));

            EngineLoop.RunFor(0.6f);
            Assert.True(sentry.enabled);
            Assert.Equal(PlayerStatus.HealthState.TakingDamage, Health(player));
        }

        /// <summary>An eye at (12, 3, 7) in a socket facing the player's side.</summary>
        private static ToblasEye Eye(GameObject explosion = null)
        {
            var socket = new GameObject("Socket");
            // LookRotation(Vector3.back) turns the socket's forward to -z, so an eye with an
            // identity local rotation looks along -z.
            socket.transform.SetPositionAndRotation(new Vector3(12, 3, 7), Quaternion.LookRotation(Vector3.back));
            var eye = Child(socket, "Eye");
            eye.AddComponent<SphereCollider>();
            Add<LookAtAnimator>(eye, ("rotationSpeed", 5f), ("maxRotationAngle", 60f));
            return Add<ToblasEye>(eye, ("bombExplosionEffect", explosion), ("eyeAnimator", eye.AddComponent<Animator>()));
        }

        [Fact]
        public void ABombSwappedAgainstTheEyeDestroysItAndEndsTheWait()
        {
            var explosion = Inactive("EyeExplosion");
            Add<ToblasEyeExplosion>(explosion, ("soundEvent", new Event("Play_Eye_Explode")));
            var shard = Child(explosion, "Shard");
            Add<ExplodingPiece>(shard, ("body", shard.AddComponent<Rigidbody>()), ("col", shard.AddComponent<BoxCollider>()));
            explosion.MakePrefab();
            ToblasEye eye = null;
            Swapable cube = null;
            BossfightBomb bomb = null;
            var opened = Inactive("Opened");
            LoadLevel(() =>
            {
                eye = Eye(explosion);
                // The cube sits 0.8 m in front of the eye (z 6.2 against 7), so the bomb swapped
                // into its place lands against the eye.
                cube = Swapable<Swapable>("Cube", new Vector3(12, 3, 6.2f));
                bomb = Object.Instantiate(FuseBomb(), new Vector3(8, 1.6f, 4), Quaternion.identity);
                var sequence = new GameObject("Sequence").AddComponent<LevelEventSequence>();
                Add<LevelEvent_WaitForEyeDestruction>(Child(sequence.gameObject, "Wait"), ("eyes", new[] { eye }));
                Add<LevelEvent_SetActiveGameObject>(Child(sequence.gameObject, "Open"), ("targetActiveState", true), ("gameObjects", new[] { opened }));
            });

            var ball = bomb.gameObject;
            // Clicking the bomb and then the cube selects the pair for a swap, which puts the bomb
            // where the cube was.
            Click(bomb);
            Click(cube);
            EngineLoop.RunFor(1);
            Assert.Equal(0, AkSoundEngine.GetRTPCValue("Bomb_Warn", ball));
            Assert.True(eye == null);
            Assert.True(opened.activeSelf);
            var blast = Object.FindObjectOfType<ToblasEyeExplosion>();
            Assert.Equal(new Vector3(12, 3, 7), blast.transform.position);
            // A nonzero shard velocity shows the explosion has thrown its pieces; 10 s later the
            // blast object must be gone.
            Assert.NotEqual(Vector3.zero, blast.GetComponentInChildren<Rigidbody>().velocity);
            Assert.Contains(AkSoundEngine.Posted, e => e.EventName == "Play_Eye_Explode");
            EngineLoop.RunFor(10);
            Assert.True(blast == null);
        }

        [Fact]
        public void TheEyeWatchesThePlayerAndFlinchesAtTheSwapBeam()
        {
            ToblasEye eye = null;
            var player = LoadLevel(() => eye = Eye());
            // An eye turned slightly left of its socket's forward eases on, not over to the far limit.
            eye.transform.localRotation = Quaternion.Euler(0, 355, 0);
            // Yaw 355 is 5 degrees off the socket's forward. After one frame the eye must still be
            // within 5 degrees of that forward, and after 3 s within 1 degree of the direction to
            // the player.
            EngineLoop.Step();
            Assert.True(Vector3.Angle(eye.transform.parent.forward, eye.transform.forward) < 5);
            EngineLoop.RunFor(3);
            var toPlayer = player.transform.position - eye.transform.position;
            Assert.True(Vector3.Angle(toPlayer, eye.transform.forward) < 1);

            Assert.False(eye.GetComponent<Animator>().GetBool("Hit"));
            // The click counts as the swap beam hitting the eye and sets the Animator's Hit flag
            // without a frame step.
            Click(eye);
            Assert.True(eye.GetComponent<Animator>().GetBool("Hit"));
        }
    }
}
