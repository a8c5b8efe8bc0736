/*
 * Plays sound effects and background music through three AudioSources that Awake adds to this
 * object: one for one-shot effects that may overlap, one for effects that must not restart while
 * they play, and one for the background track. Clips are loaded from Resources and cached by path.
 * Both switches are stored in PlayerPrefs, where a missing key counts as on. The play, stop and
 * query methods use the sources that Awake creates, so Awake must run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework
{
    public class SoundManager : Manager
    {
        /// <summary>
        /// PlayerPrefs keys for the two switches; the setters store 1 for on and 0 for off.
        /// </summary>
        private const string SOUND_EFFECT = "/SOUND_EFFECT/";
        private const string BACK_SOUND = "/BACK_SOUND/";

        private AudioSource backSource;
        private AudioSource effectSource;
        private AudioSource singleSource;
        /// <summary>
        /// A path whose load returns null is cached as null too, so later calls return null without
        /// asking Resources again.
        /// </summary>
        private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        // the last background music asked for, resumed when the music is switched back on
        private string backSoundPath;
        private bool backSoundLoop;

        void Awake()
        {
            backSource = gameObject.AddComponent<AudioSource>();
            effectSource = gameObject.AddComponent<AudioSource>();
            singleSource = gameObject.AddComponent<AudioSource>();
        }

        private AudioClip LoadClip(string path)
        {
            AudioClip clip;
            if (!clips.TryGetValue(path, out clip))
            {
                clip = Resources.Load<AudioClip>(path);
                clips.Add(path, clip);
            }
            return clip;
        }

        // overlap false: the sound does not start again while it is still playing
        public void Play(string path, Vector3 pos, float volume = 1, bool overlap = true)
        {
            if (!CanPlaySoundEffect())
            {
                return;
            }
            AudioClip clip = LoadClip(path);
            if (clip == null)
            {
                return;
            }
            // PlayOneShot on the shared source lets clips sound over each other. Otherwise the
            // single source is used, which holds one clip at a time: asking again for the clip it
            // is playing changes nothing, and a different clip cuts off the current one.
            if (overlap)
            {
                effectSource.PlayOneShot(clip, volume);
            }
            else if (!(singleSource.isPlaying && singleSource.clip == clip))
            {
                singleSource.clip = clip;
                singleSource.volume = volume;
                singleSource.Play();
            }
        }

        public void PlayBacksound(string path, bool canPlay, bool loop)
        {
            // These are stored before the checks, so SetPlayBackSound(true) can start this track
            // later even when music is off now or canPlay is false.
            backSoundPath = path;
            backSoundLoop = loop;
            if (!canPlay || !CanPlayBackSound())
            {
                return;
            }
            AudioClip clip = LoadClip(path);
            if (clip == null)
            {
                return;
            }
            if (backSource.isPlaying && backSource.clip == clip)
            {
                return;
            }
            backSource.clip = clip;
            backSource.loop = loop;
            backSource.Play();
        }

        public bool IsBackSoundPlaying()
        {
            return backSource.isPlaying;
        }

        public bool CanPlaySoundEffect()
        {
            return PlayerPrefs.GetInt(SOUND_EFFECT, 1) == 1;
        }

        public bool CanPlayBackSound()
        {
            return PlayerPrefs.GetInt(BACK_SOUND, 1) == 1;
        }

        public void SetSoundEffect(bool flag)
        {
            PlayerPrefs.SetInt(SOUND_EFFECT, flag ? 1 : 0);
            // Turning effects off also cuts sounds that are already playing; turning them on
            // starts nothing.
            if (!flag)
            {
                effectSource.Stop();
                singleSource.Stop();
            }
        }

        public void SetPlayBackSound(bool flag)
        {
            PlayerPrefs.SetInt(BACK_SOUND, flag ? 1 : 0);
            if (!flag)
            {
                backSource.Stop();
            }
            else if (backSoundPath != null)
            {
                // canPlay is passed as true because the switch was just stored as on; a null path
                // means no track was ever asked for.
                PlayBacksound(backSoundPath, true, backSoundLoop);
            }
        }
    }
}
