using UnityEngine;

namespace Prinetix.Swaperoo
{
    // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
    public interface IRaycastSource
    {
        /// <summary>
        /// Supplies the ray used for interaction raycasts.
        /// </summary>
        Ray GetRay();
    }
}
