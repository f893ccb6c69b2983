// Stand-in for Unity's Animator (UnityEngine): parameters, triggers and the requested state are kept as records
// (no state machine runs), so the game's code can run without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        // Bools and triggers; a trigger stays set until ResetTrigger, as nothing consumes it here.
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public float speed { get; set; } = 1f;

        /// <summary>Not a Unity API: the hash of the state last asked for with Play.</summary>
        public int requestedStateHash { get; private set; }

        public static int StringToHash(string name) => NameIds.Get(name);

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;

        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;

        public void SetTrigger(string name) => bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => bools[id] = true;
        public void ResetTrigger(string name) => bools[StringToHash(name)] = false;
        public void ResetTrigger(int id) => bools[id] = false;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            requestedStateHash = stateNameHash;
    }
}

