/*
 * Singleton that starts the music and ambient Wwise events in Start and stops both when it is
 * destroyed. Its game object is also the target for switch values. It is the parent of one-shot
 * emitters, and each emitter is destroyed once its event ends.
 */
using AK.Wwise;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class AmbientSoundManager : MonoSingleton<AmbientSoundManager>
    {
        [SerializeField] Event musicPlayEvent;
        [SerializeField] Event musicStopEvent;
        [SerializeField] Event ambientPlayEvent;
        [SerializeField] Event ambientStopEvent;

        void Start()
        {
            musicPlayEvent.Post(gameObject);
            ambientPlayEvent.Post(gameObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            musicStopEvent.Post(gameObject);
            ambientStopEvent.Post(gameObject);
        }

        public static void SetSwitch(Switch wwiseSwitch)
        {
            wwiseSwitch.SetValue(instance.gameObject);
        }

        public static void PlayOneShot(Event audioEvent, Vector3 position)
        {
            // Each one-shot gets its own emitter object, so several sounds can play at once at
            // separate objects.
            GameObject emitter = new($"AudioSource_OneShot_{audioEvent.Name}");
            emitter.transform.SetParent(instance.gameObject.transform, false);

            // The emitter travels as the callback cookie, so OneShotCallback can destroy exactly
            // this object once the end-of-event callback arrives.
            audioEvent.Post(emitter, (uint)AkCallbackType.AK_EndOfEvent, OneShotCallback, emitter);
        }

        static void OneShotCallback(object cookie, AkCallbackType type, object info)
        {
            GameObject emitter = (GameObject)cookie;

            if (type == AkCallbackType.AK_EndOfEvent)
            {
                Destroy(emitter);
            }
        }
    }
}
