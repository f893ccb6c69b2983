/*
 * A physics object that the player can carry and that sentry beams can overheat. OnPickedUp saves
 * the Rigidbody settings, then switches to a near-massless, gravity-free, continuous-collision
 * setup with a special physic material; OnDropped keeps only downward vertical velocity and
 * restores the saved settings. Pick-up is allowed only while the object is not carried and no
 * block is registered. Blocks are keyed by the component that added them: one-frame blocks are
 * cleared in FixedUpdate and timed blocks count down in Update. Heat rises while at least one beam
 * touches the object, forces a drop and adds a timed block at full heat, and cools once that block
 * has expired.
 */
using AK.Wwise;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class PortableObject : MonoBehaviour, IPortableObject, IInteractableObject, ISentryTarget
    {
        /// <summary>
        /// Near-zero mass means the carried body barely pushes what it hits. Zero drag and no
        /// gravity let the velocities the holder sets take effect unchanged, and an infinite
        /// maximum angular velocity lets the holder apply any spin.
        /// </summary>
        private static readonly RigidbodyConfig PickedUpConfig = new RigidbodyConfig
        {
            Mass = PickedUpMass,
            Drag = 0,
            AngularDrag = 0,
            MaxAngularVelocity = float.PositiveInfinity,
            UseGravity = false,
            AutomaticInertiaTensor = false,
            CollisionDetectionMode = CollisionDetectionMode.Continuous,
        };

        public event Action<PortableObject> PickedUp;
        public event Action<PortableObject> Dropped;
        public event Action<PortableObject> DropForced;
        public event Action<float> SentryHitHeatUpdated;
        /// <summary>
        /// Keeps the sentries that listen; raised when IsActiveTarget changes, which it does not
        /// for a portable object.
        /// </summary>
        public event Action<ISentryTarget> ActiveTargetStatusChanged;

        /// <summary>
        /// Always false, so sentries treat this as a passive target and this class never raises
        /// ActiveTargetStatusChanged.
        /// </summary>
        public bool IsActiveTarget => false;

        public Vector3 Position => transform.position;
        /// <summary>
        /// A block of any type counts, including an indefinite or one-frame block.
        /// </summary>
        public bool CanBeInteractedWith => !IsPickedUp && pickUpBlocks.Count == 0;
        public bool IsPickedUp { get; private set; }
        public Rigidbody Rigidbody => rigidbody;

        [SerializeField]
        private new Rigidbody rigidbody;

        [SerializeField]
        private PhysicMaterial pickedUpPhysicMaterial;

        [SerializeField]
        private float sentryHitHeatGainPerSecond = 0.5f;

        [SerializeField]
        [FormerlySerializedAs("sentryHitDisableTimer")]
        private float sentryHitOverheatDisableDuration = 3f;

        [SerializeField]
        private Event collisionSoundEvent;

        [SerializeField]
        private RTPC collisionSoundVelocityRtpc;

        [SerializeField]
        private float collisionSoundVelocityMaxThreshold = 100f;

        [SerializeField]
        private Swapable swapable;

        [SerializeField]
        private GameObject visualsGameObject;

        /// <summary>
        /// Replaced in Start by the layer the visuals begin on, so hiding the outline restores that
        /// layer.
        /// </summary>
        private string startLayerName = "Default";
        private string outlinedLayerName = "Outlined";

        /// <summary>
        /// At most one block per component; calling AddPickUpBlock again from the same caller
        /// replaces that caller's block.
        /// </summary>
        private Dictionary<MonoBehaviour, PickUpBlock> pickUpBlocks = new Dictionary<MonoBehaviour, PickUpBlock>();

        /// <summary>
        /// The most recent overheat block; cooling waits while this block is still registered.
        /// </summary>
        private PickUpBlock sentryBlock;
        private float sentryHitHeat;
        private int sentryHitCount;
        private bool hitBySentry => sentryHitCount > 0;

        private RigidbodyConfig backupConfig;

        private const float PickedUpMass = 0.0000001f;
        private readonly string logPrefix = "[Portable Object] ";

        private void Start()
        {
            startLayerName = LayerMask.LayerToName(visualsGameObject.layer);
        }

        private void Reset()
        {
            if (!rigidbody)
            {
                rigidbody = GetComponent<Rigidbody>();
            }
        }

        private void OnDisable()
        {
            ForceDrop();
        }

        private void Update()
        {
            if (hitBySentry)
            {
                if (sentryHitHeat < 1)
                {
                    // Heat rises by 1/sentryHitHeatGainPerSecond per second, so the field is
                    // really the number of seconds needed to reach full heat; with 0.5, heat goes
                    // from 0 to 1 in half a second.
                    sentryHitHeat += 1f / sentryHitHeatGainPerSecond * Time.deltaTime;
                }
                else
                {
                    // While the beam stays on at full heat, this branch runs every frame and
                    // replaces the block stored under this, so the 3 s disable countdown
                    // effectively starts only once the beam leaves.
                    sentryHitHeat = 1f;
                    ForceDrop();

                    Debug.Log($"New Time Block");
                    sentryBlock = PickUpBlock.TimedBlock(sentryHitOverheatDisableDuration);
                    AddPickUpBlock(this, sentryBlock);
                }
            }
            else
            {
                // Before any overheat, sentryBlock is null and does not stop cooling. With the
                // default values, heat stays at 1 for 3 s after the beam leaves and then falls to
                // 0 in 0.5 s.
                if (sentryHitHeat > 0 && !pickUpBlocks.ContainsValue(sentryBlock))
                {
                    sentryHitHeat -= 1f / sentryHitHeatGainPerSecond * Time.deltaTime;

                    if (sentryHitHeat < 0)
                    {
                        sentryHitHeat = 0;
                    }
                }
            }

            // Raised every frame, even when the value is unchanged, so listeners are always up to
            // date.
            SentryHitHeatUpdated?.Invoke(sentryHitHeat);

            // Timed blocks count down with scaled frame time here, while one-frame blocks are
            // cleared in FixedUpdate; a one-frame block therefore lasts until the next physics
            // step.
            UpdatePickUpBlocks();
        }

        private void FixedUpdate()
        {
            RemoveOneFramePickUpBlocks();
        }

        protected void OnCollisionEnter(Collision other)
        {
            // Impact speed is mapped to 0–1 against the threshold and sent to the sound parameter
            // as 0–100. With the default 100, a relative speed of 25 sends 25, and any speed of
            // 100 or more sends 100.
            float rtpcValue = Mathf.InverseLerp(0, collisionSoundVelocityMaxThreshold, other.relativeVelocity.magnitude);
            collisionSoundVelocityRtpc.SetValue(gameObject, rtpcValue * 100);
            collisionSoundEvent.Post(gameObject);
        }

        /// <summary>
        /// Changes no state itself. The actual drop is done by whatever subscribed to DropForced,
        /// and nothing happens if the object is not carried. OnDisable calls this, so a disabled
        /// object is released.
        /// </summary>
        public void ForceDrop()
        {
            if (IsPickedUp)
            {
                DropForced?.Invoke(this);
            }
        }

        public void OnPickedUp()
        {
            // Stores the current Rigidbody configuration so OnDropped can restore it.
            backupConfig = new RigidbodyConfig(rigidbody);
            PickedUpConfig.ApplyTo(rigidbody);

            IsPickedUp = true;
            GetComponent<Collider>().material = pickedUpPhysicMaterial;

            PickedUp?.Invoke(this);
        }

        public void OnDropped()
        {
            // Horizontal motion is discarded and upward motion is zeroed. For example, a velocity
            // of (3, 2, 1) becomes zero, while (3, -4, 1) becomes (0, -4, 0) so the object keeps
            // falling.
            Vector3 dropVelocity = Vector3.up * rigidbody.velocity.y;
            if (dropVelocity.y > 0)
            {
                dropVelocity.y = 0;
            }

            rigidbody.velocity = dropVelocity;
            // Restores the values captured in OnPickedUp, so OnDropped has to follow a matching
            // OnPickedUp.
            backupConfig.ApplyTo(rigidbody);

            IsPickedUp = false;
            // Clears the material rather than restoring the one the collider had before pick-up.
            GetComponent<Collider>().material = null;

            Dropped?.Invoke(this);
        }

        public void OnSentryBeamEnter()
        {
            // Counted instead of flagged so several overlapping beams are tracked; heat rises
            // while the count is above zero.
            sentryHitCount++;
        }

        public void OnSentryBeamExit()
        {
            sentryHitCount--;
        }

        public void UpdateInteractableIndicator(bool indicatorIsVisible)
        {
            // The outline layer is used only when the indicator is requested and the linked
            // swapable is not currently swapping.
            string layerName = swapable.Swapping || !indicatorIsVisible ? startLayerName : outlinedLayerName;

            visualsGameObject.layer = LayerMask.NameToLayer(layerName);
        }

        public void AddPickUpBlock(MonoBehaviour caller, PickUpBlock block)
        {
            if (pickUpBlocks.ContainsKey(caller))
            {
                pickUpBlocks.Remove(caller);
            }

            pickUpBlocks.Add(caller, block);
        }

        public void RemovePickUpBlock(MonoBehaviour caller)
        {
            pickUpBlocks.Remove(caller);
        }

        private void RemoveOneFramePickUpBlocks()
        {
            // Keys are gathered into a pooled list and removed after the loop, because removing
            // entries from a Dictionary while enumerating it throws.
            List<MonoBehaviour> removals = CollectionPool<List<MonoBehaviour>, MonoBehaviour>.Get();

            foreach (var block in pickUpBlocks)
            {
                if (block.Value.Type == PickUpBlock.DurationType.OneFrame)
                {
                    removals.Add(block.Key);
                }
            }

            foreach (var removal in removals)
            {
                pickUpBlocks.Remove(removal);
            }

            CollectionPool<List<MonoBehaviour>, MonoBehaviour>.Release(removals);
        }

        private void UpdatePickUpBlocks()
        {
            List<MonoBehaviour> removals = CollectionPool<List<MonoBehaviour>, MonoBehaviour>.Get();

            foreach (var block in pickUpBlocks)
            {
                var value = block.Value;
                if (value.Type == PickUpBlock.DurationType.TimerInSeconds)
                {
                    // PickUpBlock is a class, so counting down through this reference changes the
                    // block stored in the dictionary.
                    value.UpdateBlock(Time.deltaTime);
                    if (value.IsFinished())
                    {
                        removals.Add(block.Key);
                    }
                }
            }

            foreach (var removal in removals)
            {
                pickUpBlocks.Remove(removal);
                Debug.Log(logPrefix + "Remove timed pick up block (" + removal.name + ")");
            }

            CollectionPool<List<MonoBehaviour>, MonoBehaviour>.Release(removals);
        }

        // When the Rigidbody is taken out of simulation we store a backup of the current state here.
        // When the object is dropped we take the backup values and re-apply them to the Rigidbody.
        private struct RigidbodyConfig
        {
            public float Mass;
            public float Drag;
            public float AngularDrag;
            public float MaxAngularVelocity;
            public bool UseGravity;
            public bool AutomaticInertiaTensor;
            public CollisionDetectionMode CollisionDetectionMode;

            /// <summary>
            /// Snapshot of every field that PickedUpConfig overrides, so applying it undoes the
            /// pick-up setup.
            /// </summary>
            public RigidbodyConfig(Rigidbody rb)
            {
                this.Mass = rb.mass;
                this.Drag = rb.drag;
                this.AngularDrag = rb.angularDrag;
                this.MaxAngularVelocity = rb.maxAngularVelocity;
                this.UseGravity = rb.useGravity;
                this.AutomaticInertiaTensor = rb.automaticInertiaTensor;
                this.CollisionDetectionMode = rb.collisionDetectionMode;
            }

            public void ApplyTo(Rigidbody rb)
            {
                rb.automaticInertiaTensor = AutomaticInertiaTensor;
                rb.mass = Mass;
                rb.drag = Drag;
                rb.angularDrag = AngularDrag;
                rb.maxAngularVelocity = MaxAngularVelocity;
                rb.useGravity = UseGravity;
                rb.collisionDetectionMode = CollisionDetectionMode;
            }
        }
    }
}
