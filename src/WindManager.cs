/*
 * Publishes wind and vegetation wiggle settings as global shader properties, so every material
 * that reads these names shares one set of values. The values are pushed at Start, whenever the
 * inspector changes them, and on demand through ManualWindUpdate; nothing pushes them every frame.
 * The wind direction comes from this object's forward axis, so rotating the object takes effect
 * only at the next push.
 */
using System;
using UnityEngine;
// ReSharper disable Unity.PreferAddressByIdToGraphicsParams

namespace Prinetix.Swaperoo
{
    public class WindManager : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The size of the global wind noise, which is panning over the world and determines the bending of the vegetation.")]
        private float windNoiseSize = 100f;
        
        [SerializeField]
        [Tooltip("The panning speed of the global wind noise.")]
        private float windSpeed = 0.1f;
        
        [Tooltip("Multiplier for the global wind noise.")]
        [SerializeField]
        private float windStrength = 0.25f;

        [SerializeField]
        [Tooltip("Strength of uv space wiggle. This is the maximum the texture can be shifted on the UV. Each Texture should have at least this much padding (not transparent pixels to uv border.")]
        private float wiggleStrength = 0.02f;
        [Tooltip("Speed of uv space wiggle. The wiggle is a scrolled uv.y sine curve.")]
        [SerializeField]
        private float wiggleSpeed = 3f;
        [SerializeField]
        [Tooltip("The wiggle is applied via a smoothstep between this threshold and 1 on the global wind noise. So The global must have at least a value above the threshold so the uv wiggle is visible")]
        private float wiggleThreshold = 0.5f;

        [SerializeField]
        [Tooltip("Visualize the Noise on Materials that are using it. Use this as Debug Feature.")]
        private bool showNoise = false;

        /// <summary>
        /// A unit vector along this transform's forward axis; only rotation affects it.
        /// </summary>
        private Vector3 WindDirection => transform.forward;

        /// <summary>
        /// Each ID is resolved once per type, so updates avoid looking up property names as
        /// strings.
        /// </summary>
        private static readonly int WindDirectionID = Shader.PropertyToID("_WindDirection");
        private static readonly int WindNoiseSizeID = Shader.PropertyToID("_WindNoiseSize");
        private static readonly int WindStrengthID = Shader.PropertyToID("_WindStrength");
        private static readonly int WindSpeedID = Shader.PropertyToID("_WindSpeed");
        private static readonly int WindWiggleStrengthID = Shader.PropertyToID("_WindWiggleStrength");
        private static readonly int WindWiggleSpeedID = Shader.PropertyToID("_WindWiggleSpeed");
        private static readonly int WindWiggleThresholdID = Shader.PropertyToID("_WindWiggleThreshold");
        private static readonly int DebugShowWindNoiseID = Shader.PropertyToID("_DebugShowWindNoise");

        /// <summary>
        /// Needed after changes at runtime, such as rotating this object, because there is no
        /// per-frame update.
        /// </summary>
        public void ManualWindUpdate()
        {
            UpdateWindShaderParameters();
        }

        private void Start()
        {
            UpdateWindShaderParameters();
        }

        /// <summary>
        /// Runs in the editor when serialized values change, so edits reach materials right away.
        /// </summary>
        private void OnValidate()
        {
            UpdateWindShaderParameters();
        }

        private void UpdateWindShaderParameters()
        {
            // Sent as a vector whose w component is 0 from the Vector3 conversion.
            Shader.SetGlobalVector(WindDirectionID, WindDirection);
            Shader.SetGlobalFloat(WindNoiseSizeID, windNoiseSize);
            Shader.SetGlobalFloat(WindSpeedID, windSpeed);
            Shader.SetGlobalFloat(WindStrengthID, windStrength);
            Shader.SetGlobalFloat(WindWiggleStrengthID, wiggleStrength);
            Shader.SetGlobalFloat(WindWiggleSpeedID, wiggleSpeed);
            Shader.SetGlobalFloat(WindWiggleThresholdID, wiggleThreshold);
            
            // Shaders have no bool globals, so the flag is sent as 1 or 0.
            Shader.SetGlobalFloat(DebugShowWindNoiseID, Convert.ToSingle(showNoise));
        }
    }
}
