/*
 * Lets code that is not a MonoBehaviour start and stop coroutines on the singleton runner, so they
 * end when its GameObject is deactivated or destroyed.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class CoroutineRunner : MonoSingleton<CoroutineRunner>
    {
        public static Coroutine StartRoutine(IEnumerator routine)
        {
            return instance.StartCoroutine(routine);
        }

        public static void StopRoutine(Coroutine routine)
        {
            instance.StopCoroutine(routine);
        }
    }
}
