using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Marks the prefab an area uses as its menu background; AreaData only holds the reference.
    /// </summary>
    public class MenuBackgroundTemplate : MonoBehaviour
    {
    }
}
