/*
 * An empty asset type used as a tag; tags are compared by asset reference, not by name.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ScriptableTag : ScriptableObject
    {
    }
}
