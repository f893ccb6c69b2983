/*
 * Bomb target that breaks apart when a blast reaches it. It disables its wall colliders, launches
 * every gathered ExplodingPiece from the blast origin, plays its destroy sound and raises
 * Destroyed. After toggleDelay seconds it switches its signal emitter on unless it is already
 * emitting. It never asks bombs to detonate on contact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class DestructibleWall : MonoBehaviour, IBombTarget
    {
        [SerializeField]
        private Collider[] wallColliders;
        [SerializeField]
        private ToggleSignalEmitter detonatedToggleSignalEmitter;
        [SerializeField]
        private AK.Wwise.Event destroySoundEvent;
        [SerializeField]
        private Transform explosionOriginOverride;

        private ExplodingPiece[] pieces;
        
        public event Action Destroyed; 
        public bool DetonateOnCollision => false;
        public float CollisionDetonationDelay => 0;

        private void Start()
        {
            // Gathered once; only pieces active at this point are included.
            pieces = GetComponentsInChildren<ExplodingPiece>();
        }

        public void OnBombDetonated(Bomb bomb)
        {
            StartCoroutine(OnBombDetonatedImpl(bomb.transform.position, bomb.EffectRadius));
        }

        private IEnumerator OnBombDetonatedImpl(Vector3 bombPosition, float bombEffectRadius)
        {
            // When set, the override transform replaces the bomb position as the origin the pieces
            // are pushed from.
            if (explosionOriginOverride)
            {
                bombPosition = explosionOriginOverride.position;
            }

            foreach (Collider wallCollider in wallColliders)
            {
                wallCollider.enabled = false;
            }

            foreach (ExplodingPiece piece in pieces)
            {
                piece.transform.localScale = Vector3.one * 0.75f;
                piece.OnDetonate(bombPosition, bombEffectRadius);
            }
            destroySoundEvent.Post(gameObject);
            
            Destroyed?.Invoke();

            yield return new WaitForSeconds(toggleDelay);
            // Toggling only when not emitting means a second blast leaves the emitter on instead
            // of flipping it off.
            if(!detonatedToggleSignalEmitter.Emitting)
            {
                detonatedToggleSignalEmitter.Toggle();
            }
        }
        
        [SerializeField]
        private float toggleDelay= 1f;
    }
}
