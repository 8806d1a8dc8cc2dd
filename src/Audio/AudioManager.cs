/*
 * Keeps one music source and one sound source on a single object that Instance makes on first use
 * and marks to survive scene loads. Awake starts the looped music at once. SetMusicOn only mutes
 * that source, while SetSoundsOn gates Play, which loads its clip from Resources under Sounds/ on
 * every call.
 */
using UnityEngine;

namespace Scripts.Audio
{
    /// <summary>
    /// Plays the music and the sounds. It is created on first use and kept across scenes.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private const string MusicClip = "Music";

        private static AudioManager instance;

        private AudioSource music;
        private AudioSource sounds;
        private bool isSoundsOn = true;

        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var audioObject = new GameObject("AudioManager");
                    DontDestroyOnLoad(audioObject);
                    // AddComponent runs Awake before it returns, so the music is already playing
                    // when Instance first returns.
                    instance = audioObject.AddComponent<AudioManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            music = gameObject.AddComponent<AudioSource>();
            music.clip = LoadClip(MusicClip);
            music.loop = true;
            music.Play();
            sounds = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Music keeps looping while it is off, only muted.
        /// </summary>
        public void SetMusicOn(bool isOn)
        {
            music.mute = !isOn;
        }

        public void SetSoundsOn(bool isOn)
        {
            isSoundsOn = isOn;
        }

        public void Play(Sounds sound)
        {
            if (isSoundsOn)
            {
                // With sounds off the new sound is dropped; one-shots already playing carry on.
                sounds.PlayOneShot(LoadClip(sound.ToString()));
            }
        }

        private AudioClip LoadClip(string clipName)
        {
            return Resources.Load<AudioClip>("Sounds/" + clipName);
        }
    }
}
