/*
 * Plays the respawner's effect when something spawns from it. Particles and a sound start, then a
 * sequence raises the base material's emission from defaultEmission to activeEmission while the
 * waves material's "_Alpha" rises from 0 to 1. Both run over duration with the same curve. Start
 * makes the per-renderer material copies that the sequence animates, so it must run before a
 * spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Prinetix.Swaperoo
{
    public class RespawnerAnimation : MonoBehaviour, IRespawnListener
    {
        [SerializeField] private MeshRenderer baseRenderer;
        [SerializeField] private Color defaultEmission;
        [SerializeField] private Color activeEmission;
        [SerializeField] private float duration = 2f;
        [SerializeField] private AnimationCurve emissionCurve;
        [SerializeField] private MeshRenderer wavesRenderer;

        [SerializeField] private ParticleSystem vfx;

        [SerializeField] AK.Wwise.Event soundEvent;

        private Material baseMaterial;
        private Material wavesMaterial;

        private Sequence sequence;

        private void Start()
        {
            baseMaterial = baseRenderer.material;
            wavesMaterial = wavesRenderer.material;
        }
        public IEnumerator OnSpawnFromRespawner(Respawner respawner)
        {
            vfx.Play();
            soundEvent.Post(gameObject);

            sequence = DOTween.Sequence();
            var emission = baseMaterial.DOVector(activeEmission, "_EmissionColor", duration)
                .From(defaultEmission).SetEase(emissionCurve);
            var waveAlpha = wavesMaterial.DOFloat(1, "_Alpha", duration).From(0).SetEase(emissionCurve);

            sequence.Append(emission);
            // Join runs the wave fade at the same time as the emission instead of after it.
            sequence.Join(waveAlpha);

            // The coroutine ends after one frame while the sequence keeps playing, so a caller
            // that waits on it does not wait the full duration.
            yield return null;
        }

        private void OnDestroy()
        {
            sequence.Stop(true);
        }
    }
}
