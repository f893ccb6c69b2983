// Stand-in for TNRD's SerializableInterface: a serialized field that holds an object (a Unity object or a plain one)
// and hands it out as the interface T, so the game's code can run without the plug-in.
using System;
using UnityEngine;

namespace TNRD
{
    [Serializable]
    public class SerializableInterface<T> where T : class
    {
        [SerializeField] private UnityEngine.Object unityReference;
        [SerializeField] private object rawReference;

        public SerializableInterface()
        {
        }

        public SerializableInterface(T value)
        {
            Value = value;
        }

        /// <summary>The held object as T; null when empty or when the Unity object has been destroyed.</summary>
        public T Value
        {
            get => unityReference != null ? unityReference as T : rawReference as T;
            set
            {
                unityReference = value as UnityEngine.Object;
                rawReference = unityReference is null ? value : null;
            }
        }
    }
}
