/*
 * Detaches the object from its parent on first enable and then follows that parent through a
 * parent constraint, destroying itself once the parent is gone.
 */
using UnityEngine;
using UnityEngine.Animations;

namespace Prinetix.Swaperoo
{
    public class AimAssistBox : MonoBehaviour
    {
        [SerializeField] private ParentConstraint parentConstraint;
        
        private Transform parent;
        
        private void OnEnable()
        {
            // Once detached, a later enable keeps the captured parent and its constraint source.
            if (parent) return;
            parent = transform.parent;
            var parentConstraintSource = new ConstraintSource { sourceTransform = parent, weight = 1};
            parentConstraint.AddSource(parentConstraintSource);
            transform.SetParent(null);
            parentConstraint.constraintActive = true;
        }

        private void Update()
        {
            // Unity's null check is true once the parent is destroyed, so the box does not outlive
            // it.
            if (!parent || !parent.gameObject)
            {
                Destroy(gameObject);
            }
        }
    }
}
