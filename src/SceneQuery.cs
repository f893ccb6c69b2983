using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public static class SceneQuery
    {
        /// <summary>
        /// Every component of type T (interfaces included) on the scene's root objects and their
        /// children, inactive ones included, so handlers can check their own active state.
        /// </summary>
        public static List<T> FindAll<T>(Scene scene)
        {
            var results = new List<T>();
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                results.AddRange(root.GetComponentsInChildren<T>(true));
            }

            return results;
        }
    }
}
