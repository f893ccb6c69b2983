// Stand-in for the Wwise Unity integration (AK.Wwise): serializable event, switch and RTPC references that
// forward to the AkSoundEngine stand-in so the game's code can run without the audio engine.
using System;
using UnityEngine;

namespace AK.Wwise
{
    /// <summary>An event reference. The host/tests create one by name: <c>new Event("Play_Door")</c>.</summary>
    [Serializable]
    public class Event
    {
        [SerializeField] private string name;

        public Event()
        {
        }

        public Event(string name)
        {
            this.name = name;
        }

        public string Name => name ?? string.Empty;

        public bool IsValid() => !string.IsNullOrEmpty(name);

        public uint Post(GameObject gameObject) => AkSoundEngine.PostEvent(Name, gameObject);

        public uint Post(GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie = null)
            => AkSoundEngine.PostEvent(Name, gameObject, flags, callback, cookie);
    }

    /// <summary>A switch value of a switch group: <c>new Switch("Ambience", "Hell")</c>.</summary>
    [Serializable]
    public class Switch
    {
        [SerializeField] private string groupName;
        [SerializeField] private string valueName;

        public Switch()
        {
        }

        public Switch(string groupName, string valueName)
        {
            this.groupName = groupName;
            this.valueName = valueName;
        }

        public void SetValue(GameObject gameObject)
        {
            AkSoundEngine.SetSwitch(groupName, valueName, gameObject);
        }
    }

    /// <summary>A game parameter, named by its serialized field (e.g. "Collision_Velocity").</summary>
    [Serializable]
    public class RTPC
    {
        [SerializeField] private string name;

        public RTPC()
        {
        }

        public void SetValue(GameObject gameObject, float value)
        {
            AkSoundEngine.SetRTPCValue(name, value, gameObject);
        }
    }
}
