// Stand-in for Unity's math types (UnityEngine.LayerMask): a 32-bit layer mask and the layer-name table so the game's code can run without the engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] layerNames = CreateDefaultNames();

        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        private static string[] CreateDefaultNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "";
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        /// <summary>Not Unity API: names a user layer, as the project's layer settings do.</summary>
        public static void SetLayerName(int layer, string layerName)
        {
            layerNames[layer] = layerName;
        }

        /// <summary>The layer's name, or "" when it has none.</summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < layerNames.Length ? layerNames[layer] : "";
        }

        /// <summary>The number of the named layer, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(layerNames, layerName);
        }

        public override string ToString() => "LayerMask(" + m_Mask + ")";
    }
}
