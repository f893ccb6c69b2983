/*
 * Asset base type whose subclasses start a load when Load is called on a serialized reference.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class LoadRequestAsset : ScriptableObject
    {
        public abstract void Load();
    }
}
