/*
 * Loads a level and drives the first-person player through input and engine steps. Tests check
 * walking and jumping, coyote time, riding or refusing moving ground, and camera look with
 * sensitivity, clamping, inversion and aim assist. They also cover deaths by sentry, bomb and
 * fall, with their sounds, voice-over lines, damage feedback and the death menu. Load lets a test
 * edit the player prefab and then add scene content before the level runs, and LoadWithDeaths also
 * adds death sounds and records deaths. Peak steps physics and returns the highest y seen, and
 * Block, Sentry and DeathMenu build the scene pieces in code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyCharacterMovement;
using Host;
using Prinetix.MangoMenus;
using Prinetix.Swaperoo;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PlayerTests : EngineTest
    {
        /// <summary>Loads a level; player is first applied to the player prefab.</summary>
        private static FirstPersonController Load(Action<GameObject> player = null, Action content = null) => LoadLevel(() =>
        {
            // The player prefab is read from LevelSetup's private field, and the player callback
            // runs before content.
            var prefab = ((Component)Object.FindObjectOfType<LevelSetup>().GetField("playerPrefab")).gameObject;
            player?.Invoke(prefab);
            content?.Invoke();
        });

        private static float Peak(FirstPersonController player, float seconds)
        {
            // When seconds <= 0 no step is taken, and float.MinValue comes back.
            float peak = float.MinValue;
            // Advances one fixed step per iteration, so 1.5 seconds at a 0.02 s fixed step is
            // about 75 steps.
            for (float t = 0; t < seconds; t += Time.fixedDeltaTime)
            {
                EngineLoop.Step();
                peak = Mathf.Max(peak, player.transform.position.y);
            }
            return peak;
        }

        [Fact]
        public void MoveInputWalksAlongTheCameraYawAndJumpRisesToJumpHeight()
        {
            var player = Load();
            // The horizontal delta turns the camera to the right, so walking forward moves along
            // +x, as the walked.x asserts show.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(90, 0));
            EngineLoop.RunFor(0.1f);
            InputDriver.Press("<Keyboard>/w");
            EngineLoop.RunFor(1f);
            InputDriver.Release("<Keyboard>/w");
            EngineLoop.RunFor(1f);

            Vector3 walked = player.transform.position - GameScenes.LevelSpawn;
            Assert.InRange(walked.x, 3.5f, 5f);
            // Nearly all movement must be along x; z and y together stay within 1 cm.
            Assert.InRange(Mathf.Abs(walked.z) + Mathf.Abs(walked.y), 0, 0.01f);

            InputDriver.Tap("<Keyboard>/space");
            // A tapped jump must peak between 0.95 and 1.1 above the floor, land back at y 0, and
            // ground the player.
            Assert.InRange(Peak(player, 1.5f), 0.95f, 1.1f);
            Assert.Equal(0, player.transform.position.y, 3);
            Assert.True(player.GetComponent<CharacterMovement>().isGrounded);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(6, false)]
        public void AJumpStartsOnlyWithinCoyoteTimeAfterLeavingTheGround(int stepsAfterLeaving, bool jumps)
        {
            var player = Load();
            // Placed 9.3 back from the spawn and facing +z, so holding S walks it off the floor's
            // edge.
            player.SetPositionAndRotation(GameScenes.LevelSpawn + new Vector3(0, 0, -9.3f), Quaternion.identity);
            InputDriver.Press("<Keyboard>/s");
            var movement = player.GetComponent<CharacterMovement>();
            // Waits until the player first leaves the ground, then releases S.
            Assert.True(EngineLoop.RunUntil(() => !movement.isGrounded, 2));
            InputDriver.Release("<Keyboard>/s");
            for (int i = 0; i < stepsAfterLeaving; i++)
                EngineLoop.Step();

            InputDriver.Tap("<Keyboard>/space");
            // A peak above 0.3 within 0.4 s counts as a jump.
            Assert.Equal(jumps, Peak(player, 0.4f) > 0.3f);
            EngineLoop.RunFor(1.5f);
            // With no floor beneath, the player must fall below -4 within 1.5 s either way.
            Assert.True(player.transform.position.y < -4f, "falls with gravity off the floor");
        }

        /// <summary>A solid 2 x 1 x 2 block whose top is at height 1, ahead of the spawn.</summary>
        private static GameObject Block(string name)
        {
            var block = new GameObject(name);
            block.transform.position = GameScenes.LevelSpawn + new Vector3(0, 0.5f, 3);
            block.AddComponent<BoxCollider>().size = new Vector3(2, 1, 2);
            return block;
        }

        private static void StandOn(FirstPersonController player, GameObject block)
        {
            // The block's top is 0.5 above its centre, so this sets the player's position onto the
            // top face.
            player.SetPositionAndRotation(block.transform.position + Vector3.up * 0.5f, Quaternion.identity);
            EngineLoop.RunFor(0.1f);
            Assert.True(player.GetComponent<CharacterMovement>().isGrounded);
        }

        [Fact]
        public void AMovingPortableObjectRefusesAStepOntoItAndAJumpFromIt()
        {
            // The crate stays in place without gravity and is made portable.
            var player = Load(content: () =>
            {
                var block = Block("Crate");
                var body = block.AddComponent<Rigidbody>();
                body.useGravity = false;
                Portable(block, body, block);
            });
            var crate = Object.FindObjectOfType<PortableObject>();
            // A 0.3 m slab, low enough to step onto, sliding across the player's way.
            var slab = new GameObject("Slab");
            slab.transform.position = GameScenes.LevelSpawn + new Vector3(0, 0.15f, -2);
            // The slab spans z -3 to -1 and x -2 to 2 relative to the spawn, and slides along +x.
            slab.AddComponent<BoxCollider>().size = new Vector3(4, 0.3f, 2);
            var slabBody = slab.AddComponent<Rigidbody>();
            slabBody.useGravity = false;
            Portable(slab, slabBody, slab);
            slabBody.velocity = new Vector3(1.5f, 0, 0);
            InputDriver.Press("<Keyboard>/s");
            // Walking back into the sliding slab for a second must not lift the player, since the
            // peak stays within 1 cm of the floor.
            Assert.InRange(Peak(player, 1), -0.01f, 0.01f);
            InputDriver.Release("<Keyboard>/s");
            // The player ends up stopped in front of the slab's near edge at z -1, not on top of
            // it.
            Assert.True(player.transform.position.z > GameScenes.LevelSpawn.z - 1.05f);

            StandOn(player, crate.gameObject);

            // While the crate moves, a jump is refused and the peak stays at the crate's top of 1.
            crate.Rigidbody.velocity = new Vector3(0.2f, 0, 0);
            InputDriver.Tap("<Keyboard>/space");
            Assert.InRange(Peak(player, 0.3f), 0.99f, 1.01f);

            crate.Rigidbody.velocity = Vector3.zero;
            InputDriver.Tap("<Keyboard>/space");
            // Once the crate stops, the same jump clears 1.5.
            Assert.True(Peak(player, 0.3f) > 1.5f);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheGroundIsRiddenUnlessItIsBeingSwapped(bool swapping)
        {
            var player = Load(content: () =>
            {
                var block = Block("Platform");
                var body = block.AddComponent<Rigidbody>();
                // A kinematic body moves only when the test sets its position.
                body.isKinematic = true;
                GameScenes.Add<Swapable>(block, ("swapPositionTarget", body));
            });
            var platform = Object.FindObjectOfType<Swapable>();
            StandOn(player, platform.gameObject);
            // Starting PrepareSwap puts the platform into its swapping state before it moves.
            if (swapping)
                platform.StartCoroutine(platform.PrepareSwap());
            EngineLoop.Step();

            platform.transform.position += new Vector3(0.5f, 0, 0);
            EngineLoop.RunFor(0.1f);
            // The player starts at the spawn's x, so 10.5 means it rode the 0.5 shift and 10 means
            // it stayed put while the platform swapped.
            Assert.Equal(swapping ? 10f : 10.5f, player.transform.position.x, 2);
        }

        [Fact]
        public void LookInputTurnsTheCameraScaledBySensitivity()
        {
            Load();
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            // Halves the look response: two frames of (40, 10) give yaw 2 x 40 x 0.5 = 40 and
            // pitch -(2 x 10 x 0.5) = -10.
            new Option<float>("CameraSensitivity", 0.5f).Apply();

            // The same delta on two frames turns twice, then stops with the mouse.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(40, 10));
            EngineLoop.Step();
            InputDriver.SetValue("<Mouse>/delta", new Vector2(40, 10));
            EngineLoop.RunFor(0.1f);
            Assert.Equal(40, camera.Yaw, 3);
            Assert.Equal(-10, camera.Pitch, 3);
            Assert.Equal(Quaternion.Euler(-10, 40, 0), camera.transform.rotation);
        }

        [Fact]
        public void PitchIsClampedYawWrapsAroundAndTheInvertOptionsFlipTheLookAxes()
        {
            Load();
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            // A vertical delta of 500 over two steps drives pitch past its limit, so it must stop
            // at -90.
            InputDriver.SetValue("<Mouse>/delta", new Vector2(170, 500));
            EngineLoop.Step();
            EngineLoop.Step();
            InputDriver.SetValue("<Mouse>/delta", new Vector2(20, 0));
            EngineLoop.RunFor(0.1f);
            Assert.Equal(-90, camera.Pitch);
            Assert.Equal(-170, camera.Yaw, 3);

            // With both axes inverted, one frame of (30, 10) changes yaw by -30 and pitch by +10.
            // -170 - 30 = -200 wraps to 160, and -90 + 10 = -80.
            new Option<bool>("InvertCameraXAxis", true).Apply();
            new Option<bool>("InvertCameraYAxis", true).Apply();
            InputDriver.SetValue("<Mouse>/delta", new Vector2(30, 10));
            EngineLoop.RunFor(0.1f);
            Assert.Equal(160, camera.Yaw, 3);
            Assert.Equal(-80, camera.Pitch, 3);
        }

        [Fact]
        public void AimAssistPullsTowardAnAimBoxOnceItsOptionIsOn()
        {
            var aimBoxTag = GameScenes.Asset<ScriptableTag>("AimBox");
            Load(content: () =>
            {
                var prefab = (Component)Object.FindObjectOfType<LevelSetup>().GetField("cameraPrefab");
                // Mask 1 << 5 selects layer 5 only, which is the layer the aim box is placed on.
                prefab.GetComponent<AimAssist>().SetField("aimBoxTag", aimBoxTag).SetField("aimAssistLayerMask", (LayerMask)(1 << 5));
                var box = new GameObject("AimBox") { layer = 5 };
                // The box is 30 ahead and 0.6 to the right at eye height, so the only pull should
                // be a right turn with no change in pitch.
                box.transform.position = GameScenes.LevelSpawn + new Vector3(0.6f, 1.6f, 30);
                GameScenes.Trigger(box, new Vector3(2, 2, 0.2f));
                GameScenes.Add<ScriptableTags>(box, ("tags", new List<ScriptableTag> { aimBoxTag }));
            });
            var camera = Object.FindObjectOfType<FirstPersonCamera>();
            InputDriver.Press("<Keyboard>/w");
            EngineLoop.RunFor(0.3f);
            // With the option off, walking toward the box leaves yaw at exactly 0.
            Assert.Equal(0, camera.Yaw);

            new Option<bool>("AimAssist", true).Apply();
            EngineLoop.RunFor(0.3f);
            Assert.True(camera.Yaw > 0.05f, $"turned right toward the box: {camera.Yaw}");
            Assert.Equal(0, camera.Pitch, 3);
        }

        /// <summary>
        /// PlayerDeath is static, so the list and its handler are shared across test instances;
        /// LoadWithDeaths clears the list on each call.
        /// </summary>
        private static readonly List<PlayerStatus.DeathCause> deaths = new();

        private static void OnDeath(PlayerStatus.DeathCause cause) => deaths.Add(cause);

        /// <summary>Loads a level; the player prefab gets the death sounds and the given extra components, and deaths are recorded.</summary>
        private static FirstPersonController LoadWithDeaths(Action<GameObject> player, Action content = null)
        {
            deaths.Clear();
            // Removing before adding keeps exactly one subscription, however many tests have run.
            PlayerStatus.PlayerDeath -= OnDeath;
            PlayerStatus.PlayerDeath += OnDeath;
            return Load(prefab =>
            {
                // The two event names let Posted tell an instant death apart from a death over
                // time.
                prefab.GetComponent<PlayerStatus>().SetField("killInstantSoundEvent", new AK.Wwise.Event("Play_Death_Instant"))
                    .SetField("killOverTimeSoundEvent", new AK.Wwise.Event("Play_Death_OverTime"));
                player?.Invoke(prefab);
            }, content);
        }

        /// <summary>
        /// Reads the private health field; a full health is 100, as the recovery test shows.
        /// </summary>
        private static float Health => (float)Object.FindObjectOfType<PlayerStatus>().GetField("currentHealth");

        /// <summary>
        /// Returned as object, so callers compare states by ToString.
        /// </summary>
        private static object HealthState => Object.FindObjectOfType<PlayerStatus>().GetField("healthState");

        private static bool Posted(string eventName) => AkSoundEngine.Posted.Any(e => e.EventName == eventName);

        /// <summary>
        /// The sentry aims at the player's camera target, and killTime is the time the beam needs
        /// to kill.
        /// </summary>
        private static void SentryTarget(GameObject player, float killTime) =>
            GameScenes.Add<PlayerSentryTarget>(player, ("sentryTargetPosition", player.GetComponent<FirstPersonController>().CameraTarget),
                ("playerKillTime", killTime));

        /// <summary>A sentry behind the spawn whose range reaches the spawn.</summary>
        private static void Sentry(float range)
        {
            var sentry = new GameObject("Sentry");
            sentry.transform.position = GameScenes.LevelSpawn + new Vector3(0, 1.6f, -2);
            var sphere = sentry.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = range;
            // ~0 makes every layer a valid target.
            GameScenes.Add<Sentry>(sentry, ("targetLayers", (LayerMask)(~0)), ("beamOrigin", sentry.transform), ("selfCollider", sphere));
        }

        /// <summary>
        /// Builds a lookup table with a single cause-to-event entry.
        /// </summary>
        private static DeathVoiceOverController.DeathCauseWwiseEventLookup Lines(PlayerStatus.DeathCause cause, string line) =>
            new DeathVoiceOverController.DeathCauseWwiseEventLookup().SetField("entries",
                new[] { new LookupTable<PlayerStatus.DeathCause, AK.Wwise.Event>.Entry { Key = cause, Value = new AK.Wwise.Event(line) } });

        [Fact]
        public void ASentryBeamKillsThePlayerOverTimeAndTheDeathReachesHandsAndVoiceOver()
        {
            // With a 0.3 s kill time and a range of 6 covering the spawn, the player is already
            // dead by the time Load returns.
            LoadWithDeaths(player => SentryTarget(player, 0.3f), () =>
            {
                Sentry(6);
                // The Sky table holds only the Sentry line, so posting it shows the environment
                // and the cause were both matched.
                GameScenes.Add<DeathVoiceOverController>(new GameObject("DeathVoiceOver"), ("environment", DeathVoiceOverController.Environment.Sky),
                    ("skyEvents", Lines(PlayerStatus.DeathCause.Sentry, "VO_Sky_Death_Sentry")));
            });
            Assert.Equal(new[] { PlayerStatus.DeathCause.Sentry }, deaths);
            Assert.Equal(0, Health);
            Assert.True(Posted("Play_Death_OverTime"));
            Assert.False(Posted("Play_Death_Instant"));
            Assert.True(Object.FindObjectOfType<PlayerHandAnimator>().GetComponent<Animator>().GetBool("Death"));
            Assert.True(Posted("VO_Sky_Death_Sentry"));
        }

        [Fact]
        public void ABombDetonatingNextToThePlayerKillsInstantly()
        {
            LoadWithDeaths(player => player.AddComponent<PlayerBombTarget>(), () =>
            {
                var bomb = new GameObject("Bomb") { layer = 2 };
                // The bomb sits 1.5 from the player, inside its effect radius of 3.
                bomb.transform.position = GameScenes.LevelSpawn + new Vector3(1.5f, 0.5f, 0);
                var sphere = bomb.AddComponent<SphereCollider>();
                sphere.radius = 0.3f;
                GameScenes.Add<BossfightBomb>(bomb, ("collider", sphere), ("effectRadius", 3f), ("effectLayers", (LayerMask)1),
                    ("blockingLayers", (LayerMask)1), ("startDetonationTimerOnEnable", true), ("detonationTime", 2f));
            });
            // The timer starts when the bomb is enabled, so nothing has died at load, and the
            // death comes once the 2 s detonation time has run.
            Assert.Empty(deaths);
            EngineLoop.RunFor(2f);
            Assert.Equal(new[] { PlayerStatus.DeathCause.Bomb }, deaths);
            Assert.True(Posted("Play_Death_Instant"));
        }

        [Fact]
        public void ThePlayerDiesByFallingOnlyOnceOutOfEveryLevelZone()
        {
            var zoneTag = GameScenes.Asset<ScriptableTag>("LevelZone");
            var player = LoadWithDeaths(prefab => GameScenes.Add<PlayerLevelZoneTarget>(prefab, ("levelZoneTag", zoneTag)), () =>
            {
                // A large zone (centre 1 up, 40 x 6 x 40) contains a small one at the spawn.
                // Leaving only the small one must not kill.
                foreach (var (centre, size) in new[] { (new Vector3(0, 1, 0), new Vector3(40, 6, 40)), (Vector3.zero, new Vector3(2, 6, 2)) })
                {
                    var zone = new GameObject("LevelZone");
                    zone.transform.position = GameScenes.LevelSpawn + centre;
                    GameScenes.Trigger(zone, size);
                    GameScenes.Add<ScriptableTags>(zone, ("tags", new List<ScriptableTag> { zoneTag }));
                }
            });
            InputDriver.Press("<Keyboard>/w");
            // Walking forward for 0.8 s leaves the small zone while staying inside the large one.
            EngineLoop.RunFor(0.8f);
            InputDriver.Release("<Keyboard>/w");
            EngineLoop.RunFor(0.5f);
            Assert.Empty(deaths);

            // Walking back off the floor's edge drops the player out of the large zone, whose
            // bottom is 2 below the spawn, and exactly one Fall death follows.
            player.SetPositionAndRotation(GameScenes.LevelSpawn + new Vector3(0, 0, -9.3f), Quaternion.identity);
            InputDriver.Press("<Keyboard>/s");
            Assert.True(EngineLoop.RunUntil(() => deaths.Count > 0, 3));
            Assert.Equal(new[] { PlayerStatus.DeathCause.Fall }, deaths);
            Assert.InRange(player.transform.position.y, -4.6f, -4f);
        }

        /// <summary>
        /// Hell+Fall has a matching entry. The Sky table has no Bomb entry, and None uses no table,
        /// so both of those post no line.
        /// </summary>
        [Theory]
        [InlineData(DeathVoiceOverController.Environment.Hell, PlayerStatus.DeathCause.Fall, "VO_Hell_Fall")]
        [InlineData(DeathVoiceOverController.Environment.Sky, PlayerStatus.DeathCause.Bomb, null)]
        [InlineData(DeathVoiceOverController.Environment.None, PlayerStatus.DeathCause.Fall, null)]
        public void TheDeathLineIsPickedByEnvironmentThenCause(DeathVoiceOverController.Environment environment,
            PlayerStatus.DeathCause cause, string line)
        {
            LoadWithDeaths(null, () => GameScenes.Add<DeathVoiceOverController>(new GameObject("DeathVoiceOver"),
                ("environment", environment), ("skyEvents", Lines(PlayerStatus.DeathCause.Fall, "VO_Sky_Fall")),
                ("hellEvents", Lines(PlayerStatus.DeathCause.Fall, "VO_Hell_Fall")), ("bossEvents", Lines(PlayerStatus.DeathCause.Fall, "VO_Boss_Fall"))));
            PlayerStatus.Kill(cause);
            // SingleOrDefault also fails the test if more than one voice-over line was posted.
            Assert.Equal(line, AkSoundEngine.Posted.Select(e => e.EventName).SingleOrDefault(name => name.StartsWith("VO_")));
        }

        [Fact]
        public void DeathIsFinal()
        {
            LoadWithDeaths(null);
            // Only the first Kill counts. The later Kill and KillOverTime add no death and no
            // second death sound.
            PlayerStatus.Kill(PlayerStatus.DeathCause.Fall);
            PlayerStatus.Kill(PlayerStatus.DeathCause.Bomb);
            PlayerStatus.KillOverTime(0.5f, PlayerStatus.DeathCause.Sentry);
            Assert.Equal(new[] { PlayerStatus.DeathCause.Fall }, deaths);
            Assert.Equal(0, Health);
            Assert.Equal(1, AkSoundEngine.Posted.Count(e => e.EventName.StartsWith("Play_Death")));
        }

        /// <summary>The death feedback with its own noisy virtual camera and volumes, and the closed death menu.</summary>
        private static void DeathMenu()
        {
            // One shared Identifier asset ties the feedback to the panel it opens.
            var menuId = GameScenes.Asset<Identifier>("DeathMenu");
            var feedback = new GameObject("DeathFeedback");
            var virtualCamera = feedback.AddComponent<Cinemachine.CinemachineVirtualCamera>();
            // Noise amplitude and both volume weights start at 0, so any non-zero value later
            // comes from the feedback.
            virtualCamera.AddCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = 0;
            var health = GameScenes.Child(feedback, "HealthVolume").AddComponent<UnityEngine.Rendering.Volume>();
            var death = GameScenes.Child(feedback, "DeathVolume").AddComponent<UnityEngine.Rendering.Volume>();
            health.weight = death.weight = 0;
            GameScenes.Add<DeathFeedback>(feedback, ("deathMenuID", menuId), ("virtualCamera", virtualCamera),
                ("healthVolume", health), ("deathVolume", death));
            var mainMenu = GameScenes.Asset<SingleSceneLoadRequestAsset>("MainMenuRequest")
                .SetField("scene", new UnityEngine.AddressableAssets.AssetReference(GameScenes.MainMenu));
            // The panel starts inactive and returns to the main menu through this load request.
            GameScenes.Add<DeathMenuPanel>(GameScenes.Inactive("DeathMenuPanel"), ("id", menuId), ("mainMenuRequest", mainMenu));
        }

        private static DeathFeedback Feedback => Object.FindObjectOfType<DeathFeedback>();

        private static float Weight(string volume) => ((UnityEngine.Rendering.Volume)Feedback.GetField(volume)).weight;

        [Fact]
        public void ADeathTurnsGameplayInputOffAndItsAchievementMeetsTheRefusingSteamCheck()
        {
            LoadWithDeaths(null, DeathMenu);
            InputDriver.Press("<Keyboard>/w");
            EngineLoop.RunFor(0.1f);
            // W is still held, so a zero Move after the kill shows that gameplay input was
            // switched off, not released.
            Assert.NotEqual(Vector2.zero, PlayerInput.Move);

            PlayerStatus.Kill(PlayerStatus.DeathCause.Fall);
            Assert.Equal(Vector2.zero, PlayerInput.Move);
            Assert.Equal(new[] { PlayerStatus.DeathCause.Fall }, deaths);
            // The death achievement asks Steam, which refuses: the game is asked to quit, so the slow
            // motion and the death menu that DeathFeedback schedules never get their frames.
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void DamageShakesTheCameraAndWeighsTheHealthVolumeUntilHealthRecoversAfterADelay()
        {
            // A 2 s kill time with range 3 wounds the player during load without killing it.
            LoadWithDeaths(player => SentryTarget(player, 2f), () =>
            {
                Sentry(3);
                DeathMenu();
            });
            var noise = (Cinemachine.CinemachineBasicMultiChannelPerlin)Feedback.GetField("cameraNoise");
            // Damage fraction: health 75 gives hurt 0.25, so the health volume weight is 0.25 and
            // the noise gain 0.25 x 0.5 = 0.125.
            float hurt = 1 - Health / 100;
            Assert.InRange(hurt, 0.1f, 0.4f);
            Assert.Equal(hurt, Weight("healthVolume"), 4);
            Assert.Equal(hurt * 0.5f, noise.m_AmplitudeGain, 4);

            // Walking forward carries the player out of the sentry's range, which must start the
            // recovery delay within a second.
            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(() => HealthState.ToString() == "InRecoveryDelay", 1));
            float left = Health;
            InputDriver.Release("<Keyboard>/w");
            // No healing happens during the first 0.9 s of the delay.
            EngineLoop.RunFor(0.9f);
            Assert.Equal(left, Health);
            // Health then returns to 100, and the volumes and camera noise fall back to 0.
            Assert.True(EngineLoop.RunUntil(() => HealthState.ToString() == "Healthy", 1.5f));
            Assert.Equal(100, Health);
            Assert.Empty(deaths);
            Assert.Equal(0, Weight("healthVolume"));
            Assert.Equal(0, noise.m_AmplitudeGain);
            Assert.Equal(0, Weight("deathVolume"));
        }

        /// <summary>Opens the death menu on the state DeathFeedback leaves: slow time and gameplay input off.</summary>
        private static DeathMenuPanel OpenTheDeathMenuAfterADeath()
        {
            // Passing true finds the panel even though it is inactive.
            var panel = Object.FindObjectOfType<DeathMenuPanel>(true);
            Time.timeScale = 0.05f;
            PlayerInput.SetGameplayInputMap(false);
            // Closing every panel first means the death menu opens on its own.
            PanelManager.RequestCloseAll();
            PanelManager.RequestOpen(panel.ID);
            Assert.True(panel.IsOpen);
            return panel;
        }

        [Fact]
        public void TheDeathMenuReloadsTheLevelOrReturnsToTheMainMenuAtNormalSpeedWithInputBack()
        {
            var player = Load(content: DeathMenu);
            var panel = OpenTheDeathMenuAfterADeath();

            panel.ReloadLevel();
            Assert.False(panel.IsOpen);
            Assert.Equal(1, Time.timeScale);
            // A destroyed Unity object tests as false, so this waits for the old player to be gone
            // and a new one to exist.
            Assert.True(EngineLoop.RunUntil(() => !player && Object.FindObjectOfType<FirstPersonController>(), 5));
            var reloaded = Object.FindObjectOfType<FirstPersonController>();
            // The reloaded player must be in GameScenes.Levels[1].
            Assert.Equal(GameScenes.Levels[1], reloaded.gameObject.scene.name);
            EngineLoop.RunFor(0.5f);
            InputDriver.Press("<Keyboard>/w");
            EngineLoop.RunFor(0.5f);
            // Walking after the reload shows that gameplay input is back on.
            Assert.True(reloaded.transform.position.z > 1f, "walks the reloaded player");
            InputDriver.Release("<Keyboard>/w");

            // Recreates the post-death state against the reloaded scene before testing the
            // main-menu path.
            panel = OpenTheDeathMenuAfterADeath();
            panel.ReturnToMainMenu();
            Assert.False(panel.IsOpen);
            Assert.Equal(1, Time.timeScale);
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameScenes.MainMenu, 5));
            EngineLoop.RunFor(0.5f);
            // Once the main menu is active, no player remains.
            Assert.Null(Object.FindObjectOfType<FirstPersonController>());
        }
    }
}
