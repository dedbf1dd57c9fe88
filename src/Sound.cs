using UnityEngine;

namespace Rollshot
{
    // Use the attribute to make it editable in the inspector
    [System.Serializable]
    public class Sound
    {
        /// <summary>
        /// Key used by AudioManager calls such as Play("menuSoundtrack"); must match those strings
        /// exactly.
        /// </summary>
        public string _name;              // Name of the sound
        public AudioClip _clip;          // Sound file
        public bool _isMainSoundtrack;  // Sound file is a main sountrack
        [Range(0f, 1f)]
        public float _volume = 1f;      // volume of the source
        [Range(.1f, 3f)]                // choose pitch of the sound
        public float _pitch = 1f;
        [Range(0, 256)]
        public int _priority = 128;      // Priority of the sound
        /// <summary>
        /// Filled in at runtime, so it's hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public AudioSource _source;      // AudioSource Component where value are retrieve for AudioManage instance
    }
}
