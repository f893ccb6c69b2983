// Stand-in for Cinemachine (Cinemachine): virtual cameras and their noise component keep their fields as records
// so the game's camera code can run without the engine. No camera is driven by them.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;

        public static LensSettings Default => new LensSettings
        {
            FieldOfView = 40f
        };
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = LensSettings.Default;

        /// <summary>The pipeline component of that type on this camera or its children.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase =>
            GetCinemachineComponent<T>() ?? gameObject.AddComponent<T>();
    }
}
