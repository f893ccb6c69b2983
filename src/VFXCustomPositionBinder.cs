/*
 * Binds a Vector3 property of a Visual Effect to a transform's world position, copying the
 * position each time the binder updates. GeneratorKeyVFX adds two of these per connector, names
 * them "From" and "To", and sets their Target. IsValid needs a Target and a Vector3 property of
 * that name, and the property binder calls UpdateBinding only while IsValid holds.
 */
using UnityEngine;
using UnityEngine.VFX;
using UnityEngine.VFX.Utility;

namespace Prinetix.Swaperoo
{
    public class VFXCustomPositionBinder : VFXBinderBase
    {
        public string Property
        {
            get => m_Property;
            set => m_Property = value;
        }

        /// <summary>
        /// Values saved under the field name "m_Parameter" still load into m_Property.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAsAttribute("m_Parameter")]
        [SerializeField]
        protected ExposedProperty m_Property = "Position";
        public Transform Target = null;

        public override bool IsValid(VisualEffect component)
        {
            //Check if property exists with the correct type
            return Target != null && component.HasVector3(m_Property);
        }

        public override void UpdateBinding(VisualEffect component)
        {
            // Update the position in the VisualEffect
            component.SetVector3(m_Property, Target.transform.position);
        }

        public override string ToString()
        {
            return string.Format("Position : '{0}' -> {1}", m_Property, Target == null ? "(null)" : Target.name);
        }
    }
}
