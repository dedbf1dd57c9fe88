using System;
using System.Collections;
using UnityEngine;

namespace Rollshot
{
    /// <summary>
    /// Plays the sounds of the game by name, kept across scene loads. Main soundtracks follow the
    /// music volume, every other sound the effects volume.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public Sound[] _sounds;

        private void Awake()
        {
            // The oldest manager is found first: a later copy removes itself before setting up.
            if (FindObjectOfType<AudioManager>() != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            foreach (Sound sound in _sounds)
            {
                sound._source = gameObject.AddComponent<AudioSource>();
                sound._source.clip = sound._clip;
                sound._source.pitch = sound._pitch;
                sound._source.priority = sound._priority;
                sound._source.loop = sound._isMainSoundtrack;
            }
        }

        public void Play(string p_name)
        {
            PlayWithDelay(p_name, 0f);
        }

        public void PlayWithDelay(string p_name, float p_delay)
        {
            Sound sound = FindSound(p_name);
            if (sound == null)
                return;
            sound._source.volume = GetVolume(sound);
            sound._source.PlayDelayed(p_delay);
        }

        /// <summary>
        /// Brings the volume down to 0 over the given time, then pauses the sound so that UnPause
        /// resumes it where it stopped.
        /// </summary>
        public void FadeOutSound(string p_name, float p_fadeTime)
        {
            Sound sound = FindSound(p_name);
            if (sound != null)
                StartCoroutine(FadeOut(sound._source, p_fadeTime));
        }

        public void UnPause(string p_name)
        {
            Sound sound = FindSound(p_name);
            if (sound == null)
                return;
            sound._source.volume = GetVolume(sound);
            sound._source.UnPause();
        }

        public void Stop(string p_name)
        {
            Sound sound = FindSound(p_name);
            if (sound != null)
                sound._source.Stop();
        }

        public void ChangeMusicVolume(string p_name)
        {
            Sound sound = FindSound(p_name);
            if (sound != null)
                sound._source.volume = sound._volume * GodManager._managerInstance.MusicVolume;
        }

        private IEnumerator FadeOut(AudioSource p_source, float p_fadeTime)
        {
            float startVolume = p_source.volume;
            while (p_source.volume > 0f)
            {
                p_source.volume -= startVolume * Time.deltaTime / p_fadeTime;
                yield return null;
            }
            p_source.volume = 0f;
            p_source.Pause();
        }

        private float GetVolume(Sound p_sound)
        {
            float setting = p_sound._isMainSoundtrack ? GodManager._managerInstance.MusicVolume : GodManager._managerInstance.SFXVolume;
            return p_sound._volume * setting;
        }

        private Sound FindSound(string p_name)
        {
            Sound sound = Array.Find(_sounds, s => s._name == p_name);
            if (sound == null)
                Debug.LogWarning("Sound: " + p_name + " not found!");
            return sound;
        }
    }
}
