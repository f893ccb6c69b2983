/*
 * Tints a UI image while this object is inside a level exit's trigger. Entering a collider tagged
 * with levelExitTag stores that collider's PortalDistanceProvider. Each Update then sets the image
 * to the provider's fade color, with alpha equal to the provider's 0 to 1 progress at this
 * position. Leaving that collider sets the alpha back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class PortalScreenFade : MonoBehaviour
    {
        [SerializeField] private ScriptableTag levelExitTag;
        private PortalDistanceProvider distanceProvider;

        [SerializeField] private Image image;

        private void OnTriggerEnter(Collider other)
        {
            ScriptableTags tags = other.GetComponent<ScriptableTags>();
            if(tags != null && tags.Contains(levelExitTag))
            {
                distanceProvider = other.GetComponent<PortalDistanceProvider>();
            }    
        }
        private void Update()
        {
            // The Unity null check also fails for a destroyed provider. A disabled provider stops
            // the updates, and the image keeps its last color.
            if(distanceProvider && distanceProvider.isActiveAndEnabled)
            {
                Color color = distanceProvider.FadeColor;
                color.a = distanceProvider.GetTransitionProgressFromPoint(transform.position);
                image.color = color;
            }
        }
        private void OnTriggerExit(Collider other)
        {
            var distanceProvider = other.GetComponent<PortalDistanceProvider>();
            // The alpha is zeroed only when the exiting collider's provider matches the stored
            // one; two nulls also count as a match.
            if (distanceProvider == this.distanceProvider)
            {
                Color color = image.color;
                color.a = 0;
                image.color = color;
            }
        }
    }
}
