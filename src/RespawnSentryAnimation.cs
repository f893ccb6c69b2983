/*
 * Empty component with no fields or behavior of its own.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class RespawnSentryAnimation : MonoBehaviour
    {
    }
}
