/*
 * A distinct LevelEventSequence subtype with no members of its own.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LoadingRoomEventSequence : LevelEventSequence
    {
    }
}
