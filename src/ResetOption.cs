/*
 * Resets every IUIOption component found under a parent object to its default.
 */
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class ResetOption : MonoBehaviour
    {
        [SerializeField] private GameObject optionsParent;

        public void ResetOptions()
        {
            // The search includes the parent itself and, by default, skips inactive objects.
            IUIOption[] uiOptions = optionsParent.GetComponentsInChildren<IUIOption>();
            foreach (IUIOption uiOption in uiOptions)
            {
                uiOption.ResetToDefault();
            }
        }
    }
}
