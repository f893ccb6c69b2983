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
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public static LensSettings Default => new LensSettings
        {
            FieldOfView = 40f, OrthographicSize = 10f, NearClipPlane = 0.1f, FarClipPlane = 5000f
        };
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = LensSettings.Default;
        public Transform m_Follow;
        public Transform m_LookAt;
        public int m_Priority = 10;

        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public int Priority { get => m_Priority; set => m_Priority = value; }

        /// <summary>The pipeline component of that type on this camera or its children.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase =>
            GetCinemachineComponent<T>() ?? gameObject.AddComponent<T>();
    }
}
