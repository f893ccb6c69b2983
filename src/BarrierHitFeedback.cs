/*
 * Shows a brief hit effect on this barrier. Display spawns the feedback prefab as a child and
 * gives it this object's mesh. It marks the hit point on the copy's own material instance, plays a
 * sound and raises DisplayBarrierHitFeedback, then animates the effect in.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BarrierHitFeedback : MonoBehaviour
    {
        private static readonly int FeedbackPositionID = Shader.PropertyToID("_FeedbackPosition");
        
        [SerializeField] private ObjectSwapSettings objectSwapSettings;
        [SerializeField] private GameObject BarrierFeedback;
        [SerializeField] private AK.Wwise.Event soundEvent;
        
        public event Action DisplayBarrierHitFeedback;

        public void Display(Vector3 hitPoint)
        {
            var instance = Instantiate(BarrierFeedback, transform, false);
            
            instance.GetComponent<MeshFilter>().mesh = GetComponent<MeshFilter>().mesh;
            
            var materialToMove = instance.GetComponent<MeshRenderer>().material;
            
            materialToMove.SetVector(FeedbackPositionID, hitPoint);
            
            soundEvent.Post(instance);
            
            DisplayBarrierHitFeedback?.Invoke();
            
            // The shader progress runs from 0 to 1 over 0.25 s with an OutQuad ease, after the
            // swap settings' SelectDelay; with a 0.5 s delay it finishes at 0.75 s.
            materialToMove.DOFloat(1f,"_FeedbackProgress",.25f).From(0f).SetEase(Ease.OutQuad).SetDelay(objectSwapSettings.SelectDelay);
            
            // The copy and its material are destroyed after 1 s, which ends its tween too.
            Destroy(instance, 1f);
            Destroy(materialToMove, 1f);
        }
    }
}
