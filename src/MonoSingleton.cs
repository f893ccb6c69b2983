/*
 * Gives each subclass a single static instance. The first object to Awake claims it, a scene
 * lookup fills it if it is still empty when read, and only the holder clears it on destroy.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;
        
        protected static T instance
        {
            get
            {
                if (_instance == null)
                {
                    SetInstance(FindObjectOfType<T>());
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reading this also runs the scene lookup when no instance is set.
        /// </summary>
        public static bool IsInstantiated => instance != null;
        
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                SetInstance(this as T);
            }
        }
        
        private static void SetInstance(T value)
        {
            _instance = value;
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
