// Stand-in for Unity's Animator (UnityEngine): parameters and triggers are kept as records
// (no state machine runs), so the game's code can run without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        // Bools and triggers; a trigger stays set, as nothing consumes it here.
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public static int StringToHash(string name) => NameIds.Get(name);

        public void SetFloat(int id, float value) => floats[id] = value;

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;

        public void SetTrigger(string name) => bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => bools[id] = true;
    }
}

