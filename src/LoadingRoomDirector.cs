/*
 * Declares a component type with no members or behavior of its own.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LoadingRoomDirector : MonoBehaviour
    {
    }
}
