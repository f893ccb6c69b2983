/*
 * An empty asset used only as a key, matched to transitions by reference.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TransitionIdentifier : ScriptableObject
    {
    }
}
