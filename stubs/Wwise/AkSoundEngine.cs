// Stand-in for the Wwise sound engine (AkSoundEngine and its callback types): records posted events, switches and
// RTPC values, plays each event for a length the host/tests set, and reports end-of-event, so the game runs without
// the audio engine. Nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2,
}

[Flags]
public enum AkCallbackType : uint
{
    AK_EndOfEvent = 0x1,
    AK_EnableGetSourcePlayPosition = 0x100000,
}

public class AkCallbackInfo
{
}

public class AkEventCallbackInfo : AkCallbackInfo
{
    public uint playingID;
}

public static class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, AkCallbackInfo in_info);
}

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;

    /// <summary>Not a Wwise API: one posted event as the host/tests see it.</summary>
    public sealed class PostedEvent
    {
        public uint PlayingId { get; internal set; }
        public string EventName { get; internal set; }
        public GameObject GameObject { get; internal set; }
        public uint Flags { get; internal set; }
        /// <summary>Seconds of real time played so far.</summary>
        public float Position { get; internal set; }
        public float Length { get; internal set; }
        public bool IsPlaying { get; internal set; }
        internal AkCallbackManager.EventCallback Callback;
        internal object Cookie;
    }

    static readonly Dictionary<string, float> eventLengths = new();
    static readonly List<PostedEvent> posted = new();
    static readonly List<PostedEvent> playing = new();
    static readonly List<PostedEvent> pendingEnds = new();
    static readonly Dictionary<(GameObject, string), string> switches = new();
    static readonly Dictionary<(GameObject, string), float> rtpcs = new();
    static uint nextPlayingId = 1;

    static AkSoundEngine()
    {
        EngineLoop.FrameTick += Tick;
        // Event lengths are the game's data and stay across a reset, like SceneCatalog; the rest is run state.
        EngineLoop.Resetting += () =>
        {
            posted.Clear();
            playing.Clear();
            pendingEnds.Clear();
            switches.Clear();
            rtpcs.Clear();
            nextPlayingId = 1;
        };
    }

    // ---- Not Wwise APIs: the host's and tests' handle on the sound engine ----

    /// <summary>Sets how long an event plays, in seconds (default 0: it ends at the next frame).</summary>
    public static void SetEventLength(string eventName, float seconds) => eventLengths[eventName] = seconds;

    /// <summary>Every event posted since the last reset, in order.</summary>
    public static IReadOnlyList<PostedEvent> Posted => posted;

    /// <summary>The events playing now.</summary>
    public static IReadOnlyList<PostedEvent> Playing => playing;

    /// <summary>The switch value last set for a group on a game object, or null.</summary>
    public static string GetSwitch(string switchGroup, GameObject gameObject)
        => switches.TryGetValue((gameObject, switchGroup), out string value) ? value : null;

    /// <summary>The value last set for a game parameter on a game object, or NaN if never set.</summary>
    public static float GetRTPCValue(string rtpcName, GameObject gameObject)
        => rtpcs.TryGetValue((gameObject, rtpcName), out float value) ? value : float.NaN;

    // ---- Wwise APIs the game calls ----

    public static uint PostEvent(string eventName, GameObject gameObject)
        => PostEvent(eventName, gameObject, 0, null, null);

    public static uint PostEvent(string eventName, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
    {
        if (string.IsNullOrEmpty(eventName) || gameObject == null)
        {
            Debug.LogWarning($"[Wwise] Event \"{eventName}\" not posted: invalid event or game object.");
            return AK_INVALID_PLAYING_ID;
        }

        var posting = new PostedEvent
        {
            PlayingId = nextPlayingId++,
            EventName = eventName,
            GameObject = gameObject,
            Flags = flags,
            Length = eventLengths.TryGetValue(eventName, out float length) ? length : 0f,
            IsPlaying = true,
            Callback = callback,
            Cookie = cookie,
        };
        posted.Add(posting);
        playing.Add(posting);
        return posting.PlayingId;
    }

    /// <summary>Stops a playing event; its end-of-event callback (if asked for) comes with the next frame.</summary>
    public static void StopPlayingID(uint playingId)
    {
        PostedEvent posting = playing.Find(p => p.PlayingId == playingId);
        if (posting != null)
        {
            End(posting);
        }
    }

    /// <summary>Position in milliseconds; fails unless the event is playing and was posted with AK_EnableGetSourcePlayPosition.</summary>
    public static AKRESULT GetSourcePlayPosition(uint playingId, out int position)
    {
        PostedEvent posting = playing.Find(p => p.PlayingId == playingId);
        if (posting == null || (posting.Flags & (uint)AkCallbackType.AK_EnableGetSourcePlayPosition) == 0)
        {
            position = 0;
            return AKRESULT.AK_Fail;
        }

        position = (int)(posting.Position * 1000f);
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        switches[(gameObject, switchGroup)] = switchState;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value, GameObject gameObject)
    {
        rtpcs[(gameObject, rtpcName)] = value;
        return AKRESULT.AK_Success;
    }

    static void End(PostedEvent posting)
    {
        posting.IsPlaying = false;
        playing.Remove(posting);
        pendingEnds.Add(posting);
    }

    /// <summary>Audio runs on real time: positions advance by the unscaled frame time; events whose emitter is gone stop.</summary>
    static void Tick()
    {
        foreach (PostedEvent posting in playing.ToArray())
        {
            posting.Position += Time.unscaledDeltaTime;
            if (posting.GameObject == null || posting.Position >= posting.Length - 1e-4f)
            {
                End(posting);
            }
        }

        PostedEvent[] ended = pendingEnds.ToArray();
        pendingEnds.Clear();
        foreach (PostedEvent posting in ended)
        {
            if (posting.Callback != null && (posting.Flags & (uint)AkCallbackType.AK_EndOfEvent) != 0)
            {
                var info = new AkEventCallbackInfo
                {
                    playingID = posting.PlayingId,
                };
                posting.Callback(posting.Cookie, AkCallbackType.AK_EndOfEvent, info);
            }
        }
    }
}
