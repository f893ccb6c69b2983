/*
 * Checks how level event sequences run inside the engine loop. Each test builds its scene in the
 * setup callback given to LoadLevel. It places LevelEvent components under a LevelEventSequence,
 * or under another event so that they become child events. It then advances time with EngineLoop
 * and asserts on object state, posted sound events, the session's checkpoint id and the signals
 * that SignalProbe records. Every event gets an Id derived only from its name, so an expected
 * checkpoint id can be rebuilt with IdOf and still matches after a reload. Timings are checked as
 * ranges because the loop advances in whole frames.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Host;
using Prinetix.Swaperoo;
using TNRD;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>Records every signal a receiver hands on, with its time.</summary>
    public class SignalProbe : MonoBehaviour, ISignalResponse
    {
        /// <summary>
        /// One entry is appended per call and nothing is removed, so Assert.Single on this list
        /// proves that a receiver was signalled exactly once.
        /// </summary>
        public readonly List<(bool signal, float time)> Signals = new();

        /// <summary>
        /// The time is taken from Time.time when the call arrives, which lets tests measure delays
        /// against a start time they noted earlier.
        /// </summary>
        public void OnSignalResponseChanged(bool signal) => Signals.Add((signal, Time.time));
    }

    public class LevelEventTests : EngineTest
    {
        /// <summary>A stable id per name, as the editor stores one with each event of a scene.</summary>
        private static Guid IdOf(string name) => new(MD5.HashData(Encoding.UTF8.GetBytes(name)));

        /// <summary>
        /// Creates a child GameObject called name under parent, adds T with the given serialized
        /// field values, and returns the component. Passing another event as parent makes the new
        /// event a child event of it. The name must be unique within a test, because two events
        /// with the same name would get the same Id.
        /// </summary>
        private static T Event<T>(Component parent, string name, params (string field, object value)[] fields) where T : LevelEvent
        {
            var levelEvent = GameScenes.Add<T>(GameScenes.Child(parent.gameObject, name), fields);
            // The Id is an MD5 hash of the UTF-8 name, and MD5's 16 bytes fill a Guid exactly. The
            // same name therefore yields the same Id after a reload, which is what the checkpoint
            // test compares against.
            levelEvent.Id = IdOf(name);
            return levelEvent;
        }

        /// <summary>
        /// Each call creates a new root object named "Sequence"; the events are parented to it
        /// through Event.
        /// </summary>
        private static LevelEventSequence Sequence() => new GameObject("Sequence").AddComponent<LevelEventSequence>();

        /// <summary>
        /// The SignalReceiver goes on the probe's own object, with its "response" field wrapping
        /// the probe as ISignalResponse. Every signal that reaches the receiver therefore ends up
        /// in probe.Signals. The receiver is handed back through out so it can be put in an
        /// emitter's receivers list.
        /// </summary>
        private static SignalProbe Receiver(string name, out SignalReceiver receiver)
        {
            var probe = new GameObject(name).AddComponent<SignalProbe>();
            receiver = GameScenes.Add<SignalReceiver>(probe.gameObject, ("response", new SerializableInterface<ISignalResponse>(probe)));
            return probe;
        }

        /// <summary>
        /// OverridePlayerSpawn follows whether spawn is non-null, so passing null gives a
        /// checkpoint that keeps the level's normal spawn.
        /// </summary>
        private static LevelEvent.CheckpointConfiguration Checkpoint(Transform spawn) =>
            new() { IsCheckpoint = true, OverridePlayerSpawn = spawn != null, PlayerSpawnOverride = spawn };

        [Fact]
        public void ASequenceRunsItsEventsInOrderWithTheirDelaysAndChildEvents()
        {
            GameObject door = null, crate = null;
            SignalProbe probe = null;
            LoadLevel(() =>
            {
                door = GameScenes.Inactive("Door");
                crate = new GameObject("Crate");
                probe = Receiver("Lamp", out var receiver);
                var sequence = Sequence();
                // OpenDoor fires after a 1 s delay. Creak and Clear are children of open, not of
                // the sequence, and Clear waits another 1 s. Light is the sequence's next event.
                var open = Event<LevelEvent_SetActiveGameObject>(sequence, "OpenDoor", ("startDelay", 1f),
                    ("targetActiveState", true), ("gameObjects", new[] { door }));
                Event<LevelEvent_SoundEvent>(open, "Creak", ("soundEvent", new AK.Wwise.Event("Play_Creak")));
                // The null entry in gameObjects checks that a missing object in the list does not
                // stop the event.
                Event<LevelEvent_DestroyGameObjects>(open, "Clear", ("startDelay", 1f), ("gameObjects", new[] { crate, null }));
                Event<LevelEvent_EmitSignal>(sequence, "Light", ("signal", true), ("receivers", new List<SignalReceiver> { receiver }));
            });
            // start is set half a second before now, so every delay below is measured from that
            // earlier point. The door should open about 1 s after it, and the signal should arrive
            // about 2 s after it.
            float start = Time.time - 0.5f;

            Assert.False(door.activeSelf);
            EngineLoop.RunUntil(() => door.activeSelf, 2);
            Assert.InRange(Time.time - start, 0.95f, 1.1f);
            // By now Creak has posted its sound from its own object. Clear is still in its 1 s
            // delay, so the crate exists and Light has not fired, which shows that the sequence
            // waits for the child events.
            EngineLoop.RunFor(0.1f);
            Assert.Contains(AkSoundEngine.Posted, p => p.EventName == "Play_Creak" && p.GameObject.name == "Creak");
            // Assert.True(crate) relies on Unity's bool conversion of Object, which turns false
            // once the object is destroyed.
            Assert.True(crate);
            Assert.Empty(probe.Signals);

            // Trace: OpenDoor runs at about 1 s, Clear at about 2 s, and Light only after Clear,
            // so the single signal lands 2 to 2.2 s after start.
            EngineLoop.RunFor(1.2f);
            Assert.False(crate);
            var signal = Assert.Single(probe.Signals);
            Assert.True(signal.signal);
            Assert.InRange(signal.time - start, 2f, 2.2f);
        }

        [Fact]
        public void ACheckpointIsStoredInTheSessionAndAReloadResumesFromIt()
        {
            GameObject reached = null;
            var player = LoadLevel(() =>
            {
                var trigger = new GameObject("Gate");
                // The gate is a trigger volume of size (4, 2, 1) placed 3 units ahead of the
                // spawn, so holding W walks the player into it.
                trigger.transform.position = GameScenes.LevelSpawn + new Vector3(0, 1, 3);
                GameScenes.Trigger(trigger, new Vector3(4, 2, 1));
                var tagTrigger = GameScenes.Add<TagTrigger>(trigger, ("triggerTag", GameScenes.PlayerTag));
                var spawn = new GameObject("CheckpointSpawn").transform;
                spawn.position = GameScenes.LevelSpawn + new Vector3(-3, 0, 2);
                reached = GameScenes.Inactive("Reached");

                var sequence = Sequence();
                Event<LevelEvent_Trigger>(sequence, "WaitForGate", ("trigger", tagTrigger));
                // The checkpoint event sits between the gate wait and Reach. It is therefore
                // recorded only once the gate has fired.
                Event<LevelEvent_Empty>(sequence, "Checkpoint", ("checkpointConfiguration", Checkpoint(spawn)));
                Event<LevelEvent_SetActiveGameObject>(sequence, "Reach", ("targetActiveState", true), ("gameObjects", new[] { reached }));
            });

            EngineLoop.RunFor(1);
            // Before the player moves, WaitForGate blocks the sequence and no checkpoint has been
            // stored.
            Assert.Null(LevelManager.Session.CheckpointId);
            Assert.False(reached.activeSelf);
            InputDriver.Press("<Keyboard>/w");
            Assert.True(EngineLoop.RunUntil(() => reached.activeSelf, 3));
            InputDriver.Release("<Keyboard>/w");
            Assert.Equal(IdOf("Checkpoint"), LevelManager.Session.CheckpointId);

            // The reload is called with false. The session, and with it CheckpointId, is kept.
            LevelManager.ReloadCurrentLevel(false);
            Assert.True(EngineLoop.RunUntil(() => !player, 5));
            // The assignment inside the lambda makes player the new controller, and Unity's bool
            // conversion ends the wait once one exists.
            Assert.True(EngineLoop.RunUntil(() => player = Object.FindObjectOfType<FirstPersonController>(), 5));
            EngineLoop.RunFor(0.2f);

            // Resumed at the checkpoint: spawned at its override, and the gate is not waited for.
            Assert.True(Vector3.Distance(GameScenes.LevelSpawn + new Vector3(-3, 0, 2), player.transform.position) < 0.01f);
            // reached refers to the object in the reloaded scene. It is active although the gate
            // was never entered again, because the sequence resumed after the checkpoint.
            Assert.True(reached.activeSelf);
        }

        [Fact]
        public void SkippingTellsEveryEventAndEndsTheSequenceOnce()
        {
            SignalProbe probe = null;
            LevelEventSequence sequence = null;
            GameObject door = null;
            LoadLevel(() =>
            {
                probe = Receiver("Lamp", out var receiver);
                door = GameScenes.Inactive("Door");
                // The trigger has no volume and nothing moves into it, so Wait never ends by
                // itself and only the skip moves the sequence on.
                var trigger = GameScenes.Add<TagTrigger>(new GameObject("FarAway"), ("triggerTag", GameScenes.PlayerTag));
                sequence = Sequence();
                var wait = Event<LevelEvent_Trigger>(sequence, "Wait", ("trigger", trigger));
                Event<LevelEvent_SetActiveGameObject>(wait, "OpenLater", ("startDelay", 1f),
                    ("targetActiveState", true), ("gameObjects", new[] { door }));
                Event<LevelEvent_EmitSignal>(sequence, "Light", ("signal", true), ("receivers", new List<SignalReceiver> { receiver }));
            });
            Assert.Empty(probe.Signals);

            sequence.SkipSequence();
            // The second skip must not end the sequence again: Assert.Single below would fail if
            // Light had fired twice.
            sequence.SkipSequence();
            EngineLoop.RunFor(1);

            Assert.Single(probe.Signals);
            // A child event still waiting when the sequence is skipped does not run.
            Assert.False(door.activeSelf);
        }

        [Fact]
        public void RandomlyEmittedSignalsReachEveryReceiverOnceAnIntervalApart()
        {
            var probes = new SignalProbe[3];
            LoadLevel(() =>
            {
                var receivers = new List<SignalReceiver>();
                for (var i = 0; i < probes.Length; i++)
                {
                    probes[i] = Receiver("Lamp" + i, out var receiver);
                    receivers.Add(receiver);
                }
                // Seeding Unity's random generator makes the order in which receivers are picked
                // the same on every run.
                Random.InitState(7);
                Event<LevelEvent_RandomlyEmitSignalWithInterval>(Sequence(), "Lights", ("signal", true),
                    ("interval", 0.5f), ("receivers", receivers));
            });
            EngineLoop.RunFor(1);

            var times = new List<float>();
            foreach (var probe in probes)
                times.Add(Assert.Single(probe.Signals).time);
            // The receivers are hit in a random order, so the times are sorted before the gaps are
            // checked. For example, 0.0, 0.5 and 1.0 give two gaps of 0.5, which fall inside the
            // allowed 0.49 to 0.51.
            times.Sort();
            Assert.InRange(times[1] - times[0], 0.49f, 0.51f);
            Assert.InRange(times[2] - times[1], 0.49f, 0.51f);
        }

        [Fact]
        public void WaitEventsEndOnWallAndEyeDestruction()
        {
            DestructibleWall wall = null;
            ToblasEye early = null, late = null;
            GameObject done = null;
            LoadLevel(() =>
            {
                wall = GameScenes.Add<DestructibleWall>(new GameObject("Wall"),
                    ("detonatedToggleSignalEmitter", new GameObject("WallSignal").AddComponent<ToggleSignalEmitter>()));
                // Both eyes share one inactive prefab as their explosion effect.
                var blast = GameScenes.Inactive("Blast").MakePrefab();
                early = GameScenes.Add<ToblasEye>(new GameObject("Eye1"), ("bombExplosionEffect", blast));
                late = GameScenes.Add<ToblasEye>(new GameObject("Eye2"), ("bombExplosionEffect", blast));
                done = GameScenes.Inactive("Done");
                var sequence = Sequence();
                Event<LevelEvent_WaitForWallDestruction>(sequence, "Wall", ("destructibleWall", wall));
                // The null entry in eyes checks that a missing eye does not keep the event waiting
                // forever.
                Event<LevelEvent_WaitForEyeDestruction>(sequence, "Eyes", ("eyes", new[] { null, early, late }));
                Event<LevelEvent_SetActiveGameObject>(sequence, "Done", ("targetActiveState", true), ("gameObjects", new[] { done }));
            });
            var bomb = new GameObject("Bomb").AddComponent<Bomb>();

            // A destruction before its wait event runs does not count.
            early.OnBombDetonated(bomb);
            EngineLoop.RunFor(0.5f);
            // The wall's detonation ends the Wall event. Done stays inactive because early's
            // detonation came before the Eyes event started waiting.
            wall.OnBombDetonated(bomb);
            EngineLoop.RunFor(0.5f);
            Assert.False(done.activeSelf);

            // Once late is detonated while Eyes is waiting, Done is activated within 0.1 s.
            late.OnBombDetonated(bomb);
            EngineLoop.RunFor(0.1f);
            Assert.True(done.activeSelf);
        }

        [Fact]
        public void TheLoadingRoomMonologueOpensThePortalWhenItEndsAndIsSavedAsHeard()
        {
            // This gives VO_Room a length of 1 s in AkSoundEngine, so the monologue ends well
            // within the 2 s wait below.
            AkSoundEngine.SetEventLength("VO_Room", 1);
            GameObject portal = null;
            LoadLevel(() =>
            {
                LevelManager.GetLevelData(1).SetField("loadingRoomVoiceOver", new AK.Wwise.Event("VO_Room"));
                // Level 1 is made current so that the loading room takes its voice-over from level
                // 1's data.
                LevelManager.CurrentLevelIndex = 1;
                var exit = new GameObject("Exit", typeof(Animator));
                portal = GameScenes.Child(exit, "Functionality");
                var animation = GameScenes.Add<LevelExitPortalAnimation>(exit, ("animator", exit.GetComponent<Animator>()),
                    ("portalFunctionality", portal), ("IsAlwaysActivated", false));
                var sequence = new GameObject("Room").AddComponent<LoadingRoomEventSequence>();
                Event<LevelEvent_LoadingRoomVoiceOver>(sequence, "Monologue", ("portal", animation));
            });
            Assert.True(VoiceOverPlayer.IsPlaying);
            Assert.False(portal.activeSelf);

            Assert.True(EngineLoop.RunUntil(() => portal.activeSelf, 2));
            // A fresh SaveFile instance loaded from disk shows that MonologueFinished was actually
            // written, not only set in memory.
            var saved = ScriptableObject.CreateInstance<SaveFile>();
            Assert.True(saved.Load());
            Assert.True(saved.MonologueFinished);

            // Heard once, the portal opens at once on the next visit.
            LevelManager.ReloadCurrentLevel(false);
            // The first wait sees the old portal destroyed. The second sees portal refer to the
            // reloaded scene's object and become active, even though the voice-over is playing
            // again.
            Assert.True(EngineLoop.RunUntil(() => !portal, 5));
            Assert.True(EngineLoop.RunUntil(() => portal && portal.activeSelf, 5));
            Assert.True(VoiceOverPlayer.IsPlaying);
        }
    }
}
