/*
 * Drives how the player's hand looks. A glow material's "_SelectedProgress" blends in when
 * swapables are selected and out when they are deselected, and a particle burst plays when an
 * unmark barrier takes the selection away. When swap power is collected, the hand's emission rises
 * slowly, the glow appears, a post-processing volume fades in and a sound plays. Initialize must
 * run before any event arrives: it stores the mediator and input, takes two material instances
 * from the renderer by slot index, and subscribes to every event. OnDestroy undoes the
 * subscriptions and destroys both materials. The first instance to initialize is kept in the
 * static Instance.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace Prinetix.Swaperoo
{
    public class PlayerHandVFX : MonoBehaviour
    {
        private static readonly int EmissionColorID = Shader.PropertyToID("_EmissionColor");
        private static readonly int AlphaID = Shader.PropertyToID("_Alpha");

        [SerializeField] private int glowMaterialSlotIndex = 1;
        [SerializeField] private float blendDelay = 0.1f;
        [SerializeField] private float blendDuration = 0.2f;
        [SerializeField] private float collectDuration = 10f;
        [SerializeField] private float glowAppearDelay = 7f;

        private SelectionMediator selectionMediator;
        private SwapInput swapInput;
        
        [SerializeField] private SkinnedMeshRenderer playerHandRenderer;
        [SerializeField] private int handMaterialSlotIndex;
        [SerializeField] private ParticleSystem loseSelectionVFX;


        public Transform swapPowerReceivePivot;

        [SerializeField] private AnimationCurve swapCollectionEmissionCurve;
        [SerializeField] private Volume swapPowerCollectVolume;

        [SerializeField] AK.Wwise.Event swapPowerCollectSoundEvent;

        private Material handMaterial;
        private Material glowMaterial;

        private Tween tween;

        public static PlayerHandVFX Instance;

        public void Initialize(SelectionMediator mediator, SwapInput swapInput)
        {
            this.swapInput = swapInput;
            selectionMediator = mediator;

            // The array returned by .materials is a copy, but its elements are this renderer's own
            // instances, so values set on them show on screen.
            var materials = playerHandRenderer.materials;
            handMaterial = materials[handMaterialSlotIndex];
            glowMaterial = materials[glowMaterialSlotIndex];

            // If input is already disabled, the glow is hidden now, because the Disabled event
            // will not fire for a state that was already reached.
            if(!swapInput.enabled)
            {
                OnSwapInputDisabled();
            }

            swapInput.Disabled += OnSwapInputDisabled;
            selectionMediator.SwapableSelected += OnSwapableSelected;
            selectionMediator.SwapableDeselected += OnSwapableDeselected;
            UnmarkBarrier.DeselectedSwapable += OnLoseSelection;

            SwapPowerCollectionAnimation.SwapPowerCollected += OnSwapPowerCollected;

            // Later instances leave Instance unchanged.
            if (Instance == null)
                Instance = this;
        }

        private void OnSwapInputDisabled()
        {
            glowMaterial.SetFloat(AlphaID, 0);
        }
        private void OnLoseSelection()
        {
            loseSelectionVFX.Play();
        }
        private void OnSwapableSelected(IEnumerable<ISwapable> swapables)
        {
            tween.Stop();
            // Each change waits blendDelay (0.1 s) and then blends over blendDuration (0.2 s).
            // Stopping the running tween first lets a quick deselect reverse a select that is
            // still underway.
            tween = glowMaterial.DOFloat(1, "_SelectedProgress", blendDuration).SetDelay(blendDelay);
        }
        private void OnSwapableDeselected(IEnumerable<ISwapable> swapables)
        {
            tween.Stop();
            tween = glowMaterial.DOFloat(0, "_SelectedProgress", blendDuration).SetDelay(blendDelay);
        }
        private void OnSwapPowerCollected()
        {
            var color = handMaterial.GetVector(EmissionColorID);
            // Only the alpha channel is raised to 1 and the RGB is kept. With the defaults, the
            // emission tween runs for 10 s, its progress shaped by the curve.
            color.w = 1;
            handMaterial.DOVector(color, EmissionColorID, collectDuration).SetEase(swapCollectionEmissionCurve);
            // With the defaults, the glow starts at 7 s and is fully in by 8 s, before the 10 s
            // collection ends. These tweens are not stored in tween, so selection changes do not
            // stop them.
            glowMaterial.DOFloat(1, AlphaID, 1f).SetDelay(glowAppearDelay);
            // The volume weight uses the same duration and curve, so the screen effect moves in
            // step with the hand's emission.
            DOTween.To(()=> swapPowerCollectVolume.weight, x=> swapPowerCollectVolume.weight = x, 1, collectDuration).SetEase(swapCollectionEmissionCurve);
            swapPowerCollectSoundEvent.Post(gameObject);
        }

        private void OnDestroy()
        {
            tween.Stop();

            // These lines rely on Initialize having run, because swapInput and selectionMediator
            // are set only there.
            swapInput.Disabled -= OnSwapInputDisabled;
            selectionMediator.SwapableSelected -= OnSwapableSelected;
            selectionMediator.SwapableDeselected -= OnSwapableDeselected;
            UnmarkBarrier.DeselectedSwapable -= OnLoseSelection;

            SwapPowerCollectionAnimation.SwapPowerCollected -= OnSwapPowerCollected;

            Destroy(handMaterial);
            Destroy(glowMaterial);
        }
    }
}
