/*
 * Load request: a scene key, a transition identifier, and Load and Unload steps returned as
 * enumerators.
 */
using System.Collections;

namespace Prinetix.Swaperoo
{
    public interface ILoadRequest
    {
        object ActiveSceneKey { get; }
        TransitionIdentifier TransitionIdentifier { get; }
        IEnumerator Load();
        IEnumerator Unload();
    }
}
