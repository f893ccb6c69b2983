/*
 * Asset describing one level: its addressable scene, whose runtime key identifies the level
 * elsewhere, whether a loading room is shown while it loads, a voice-over event for that room and
 * a preview sprite.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
    public class LevelData : ScriptableObject
    {
        public object Key => scene.RuntimeKey;
        public AssetReference Scene => scene;
        public bool LoadLoadingRoom => loadLoadingRoom;
        public Event LoadingRoomVoiceOver => loadingRoomVoiceOver;
        public Sprite PreviewPicture => previewPicture;

        [SerializeField] private AssetReference scene;
        [SerializeField] private bool loadLoadingRoom = true;
        /// <summary>
        /// FormerlySerializedAs keeps values stored under the old field name when existing assets
        /// are deserialized.
        /// </summary>
        [SerializeField, FormerlySerializedAs("loadingRoomVoiceLine")]
        private Event loadingRoomVoiceOver;
        [SerializeField] private Sprite previewPicture;
    }
}
