/*
 * Turns player health and death events into screen feedback. While the player is alive, lower
 * health raises camera shake and the weight of a health post-processing volume. On death, gameplay
 * input is switched off, and a tween sequence stops the shake, fades in a death volume and slows
 * time, then closes all panels and opens the death menu. Subscriptions are made in Start and
 * removed in OnDestroy, because the events are static and would otherwise keep a reference to a
 * destroyed component.
 */
using DG.Tweening;
using Prinetix.MangoMenus;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo
{
    public class DeathFeedback : MonoBehaviour
    {
        [SerializeField]
        private Identifier deathMenuID;

        [SerializeField]
        private CinemachineVirtualCamera virtualCamera;

        [SerializeField]
        private float maxShakeStrength = 0.5f;

        [SerializeField]
        private Volume healthVolume;

        [SerializeField]
        private Volume deathVolume;

        /// <summary>
        /// Cached in Start and may be null when the virtual camera has no noise stage, so the
        /// health handler checks it before each use.
        /// </summary>
        private CinemachineBasicMultiChannelPerlin cameraNoise;

        private void Start()
        {
            PlayerStatus.HealthChanged += OnHealthChanged;
            PlayerStatus.PlayerDeath += OnPlayerDeath;

            cameraNoise = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

            if (!cameraNoise)
            {
                Debug.LogError("[DeathFeedback] Virtual camera is missing noise component.");
            }
        }

        private void OnDestroy()
        {
            PlayerStatus.HealthChanged -= OnHealthChanged;
            PlayerStatus.PlayerDeath -= OnPlayerDeath;
        }

        private void OnHealthChanged(float health)
        {
            // Health is treated as a 0–1 fraction and clamped. For example, health 0.25 gives
            // intensity 0.75, which sets shake amplitude to 0.75 × 0.5 = 0.375 with the default
            // strength and sets the volume weight to 0.75.
            float intensity = 1 - health;
            intensity = Mathf.Clamp01(intensity);

            if (cameraNoise)
            {
                cameraNoise.m_AmplitudeGain = intensity * maxShakeStrength;
            }

            healthVolume.weight = intensity;
        }

        private void OnPlayerDeath(PlayerStatus.DeathCause _)
        {
            PlayerInput.SetGameplayInputMap(false);

            const float duration = 0.1f;

            Sequence deathSequence = DOTween.Sequence();
            // The sequence runs on unscaled time; otherwise the slow-motion tween, which lowers
            // Time.timeScale to 0.05, would also slow the sequence itself and delay the menu.
            deathSequence.SetUpdate(true);

            CinemachineBasicMultiChannelPerlin noiseComponent = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

            Tween shakeDisable = DOTween.To(
                    () => noiseComponent.m_AmplitudeGain,
                    (x) => noiseComponent.m_AmplitudeGain = x,
                    0,
                    duration
                );

            Tween deathVignette = DOTween.To(
                () => deathVolume.weight,
                (x) => deathVolume.weight = x,
                1,
                duration
            );

            // Time scale eases down to 0.05 over 0.5 seconds, which is longer than the 0.1 second
            // shake and vignette tweens it runs alongside.
            Tween slowMotion = DOTween.To(
                () => Time.timeScale,
                (x) => Time.timeScale = x,
                0.05f,
                0.5f
            ).SetEase(Ease.InSine);

            // The three tweens start together, the sequence lasts as long as the longest of them
            // (0.5 s), and the interval adds another 0.5 s. The panels therefore change about one
            // real second after death.
            deathSequence
                .Append(shakeDisable)
                .Join(deathVignette)
                .Join(slowMotion)
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    PanelManager.RequestCloseAll();
                    PanelManager.RequestOpen(deathMenuID);
                });
        }
    }
}
