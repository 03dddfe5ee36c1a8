/*
 * Each sound bank has a pool of AudioSources under one persistent root object. SourceFor reuses a
 * source of that bank that is not playing, or adds a new one, and the music has a single source of
 * its own. Pausing works on two levels, all sounds (soundsPaused) and single banks (pausedBanks):
 * PlayClip refuses new sounds while either applies, and a source is unpaused only when neither
 * does. If the root object is destroyed, NewRootIfGone builds a new one and drops the old pooled
 * sources and the music source. The root carries a FocusListener that pauses and resumes
 * everything when the app loses or regains focus.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorvaRa
{
    // Plays the game's sounds by name from a sound bank: the clip Resources/<bank>/<name>, as in
    // Play("buy with coin", "Sounds"). One music track plays at a time. Whether sound effects and
    // music are on is a setting of this device, kept in PlayerPrefs. Fade times are accepted but
    // changes happen at once.
    public static class MKAudioManager
    {
        /// <summary>
        /// PlayMusic takes this but never reads it.
        /// </summary>
        public enum FadeTypes
        {
            FadeOutFadeIn
        }

        const string SOUND_EFFECTS_PREF = "MKAudioManager_SoundEffectsEnabled";
        const string MUSIC_PREF = "MKAudioManager_MusicEnabled";

        static GameObject root;
        static AudioSource music;
        /// <summary>
        /// A list of bank and source pairs rather than a dictionary, because one bank can hold
        /// several sources when its sounds overlap.
        /// </summary>
        static readonly List<KeyValuePair<string, AudioSource>> sounds = new List<KeyValuePair<string, AudioSource>>();
        /// <summary>
        /// Banks paused one at a time with PauseSounds(bank). This set is separate from
        /// soundsPaused, so ending one kind of pause leaves the other in place.
        /// </summary>
        static readonly HashSet<string> pausedBanks = new HashSet<string>();
        static bool soundsPaused;

        // While true, losing the app's focus pauses every sound and the music, and regaining it
        // resumes them.
        public static bool AutoPauseResumeOnFocus { get; set; } = true;

        public static bool SoundEffectsEnabled
        {
            // The default of 1 means a device with no saved value has sound effects on.
            get { return PlayerPrefs.GetInt(SOUND_EFFECTS_PREF, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(SOUND_EFFECTS_PREF, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public static bool MusicEnabled
        {
            get { return PlayerPrefs.GetInt(MUSIC_PREF, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(MUSIC_PREF, value ? 1 : 0);
                PlayerPrefs.Save();

                // The music source is null until the first PlayMusic, so a change before then only
                // stores the setting.
                if (music != null)
                {
                    if (value)
                    {
                        music.Play();
                    }
                    else
                    {
                        music.Stop();
                    }
                }
            }
        }

        // A pitch below zero keeps the normal pitch. Returns null when nothing plays: sound
        // effects are off, the bank is paused or the clip is missing.
        public static AudioSource Play(string name, string bank = global::Utils.SoundLibraries.Sounds, bool loop = false, float volume = 1f, float pitch = -1f)
        {
            // Resources.Load gives null for a missing clip, and PlayClip then returns null.
            return PlayClip(Resources.Load<AudioClip>(bank + "/" + name), bank, loop, volume, pitch);
        }

        public static AudioSource Play(AudioClip clip)
        {
            return PlayClip(clip, global::Utils.SoundLibraries.Sounds, false, 1f, -1f);
        }

        public static AudioSource Play3D(string name, string bank, Vector3 position)
        {
            AudioSource source = Play(name, bank);
            if (source != null)
            {
                // The pooled source keeps this position when it is reused later for a sound played
                // without one.
                source.transform.position = position;
            }

            return source;
        }

        // The same track already playing carries on.
        public static void PlayMusic(string name, string bank, float volume, float fadeDuration, bool loop, FadeTypes fadeType)
        {
            AudioClip clip = Resources.Load<AudioClip>(bank + "/" + name);
            // The first call creates the music source. Later calls keep it and only change its
            // clip. The same clip, when paused or stopped, is set up again and played.
            if (music == null)
            {
                music = NewSource("Music");
            }
            else if (music.clip == clip && music.isPlaying)
            {
                return;
            }

            music.clip = clip;
            music.volume = volume;
            music.loop = loop;

            // With music off the clip is still stored, so switching MusicEnabled on later plays
            // it.
            if (MusicEnabled)
            {
                music.Play();
            }
        }

        public static void PauseMusic(float fadeDuration)
        {
            if (music != null)
            {
                music.Pause();
            }
        }

        public static void ResumeMusic(float fadeDuration)
        {
            // Pausing happens whatever the setting is, but resuming needs music to be on.
            if (music != null && MusicEnabled)
            {
                music.UnPause();
            }
        }

        public static void PauseSounds(float fadeDuration)
        {
            // Setting the flag also makes PlayClip refuse new sounds until ResumeSounds runs.
            soundsPaused = true;
            foreach (KeyValuePair<string, AudioSource> sound in sounds)
            {
                sound.Value.Pause();
            }
        }

        // A bank paused on its own stays paused.
        public static void ResumeSounds(float fadeDuration)
        {
            soundsPaused = false;
            foreach (KeyValuePair<string, AudioSource> sound in sounds)
            {
                if (!pausedBanks.Contains(sound.Key))
                {
                    sound.Value.UnPause();
                }
            }
        }

        public static void PauseSounds(string bank, float fadeDuration)
        {
            pausedBanks.Add(bank);
            foreach (KeyValuePair<string, AudioSource> sound in sounds)
            {
                if (sound.Key == bank)
                {
                    sound.Value.Pause();
                }
            }
        }

        public static void ResumeSounds(string bank, float fadeDuration)
        {
            pausedBanks.Remove(bank);
            foreach (KeyValuePair<string, AudioSource> sound in sounds)
            {
                // While all sounds are paused, resuming a bank only takes it out of pausedBanks,
                // and the next ResumeSounds() unpauses it.
                if (sound.Key == bank && !soundsPaused)
                {
                    sound.Value.UnPause();
                }
            }
        }

        static AudioSource PlayClip(AudioClip clip, string bank, bool loop, float volume, float pitch)
        {
            // Turning sound effects off does not stop sounds already playing. It only blocks new
            // ones here.
            if (clip == null || !SoundEffectsEnabled || soundsPaused || pausedBanks.Contains(bank))
            {
                return null;
            }

            AudioSource source = SourceFor(bank);
            source.clip = clip;
            source.loop = loop;
            source.volume = volume;
            // The default -1 gives pitch 1. Any value of 0 or more is used as it is, so 0 stays 0.
            source.pitch = pitch < 0f ? 1f : pitch;
            source.Play();
            return source;
        }

        // A source of the bank that has finished playing is used again.
        static AudioSource SourceFor(string bank)
        {
            NewRootIfGone();
            foreach (KeyValuePair<string, AudioSource> sound in sounds)
            {
                if (sound.Key == bank && !sound.Value.isPlaying)
                {
                    return sound.Value;
                }
            }

            AudioSource source = NewSource(bank);
            sounds.Add(new KeyValuePair<string, AudioSource>(bank, source));
            return source;
        }

        static AudioSource NewSource(string name)
        {
            NewRootIfGone();
            GameObject holder = new GameObject(name);
            holder.transform.SetParent(root.transform);
            return holder.AddComponent<AudioSource>();
        }

        static void NewRootIfGone()
        {
            if (root == null)
            {
                root = new GameObject("MKAudioManager");
                // The root survives scene loads. If it is destroyed anyway, the cleared pool and
                // music source referred to its children. The pause flags and paused banks are
                // kept.
                Object.DontDestroyOnLoad(root);
                root.AddComponent<FocusListener>();
                sounds.Clear();
                music = null;
            }
        }

        class FocusListener : MonoBehaviour
        {
            void OnApplicationFocus(bool focused)
            {
                if (!AutoPauseResumeOnFocus)
                {
                    return;
                }

                if (focused)
                {
                    ResumeMusic(0f);
                    ResumeSounds(0f);
                }
                else
                {
                    PauseSounds(0f);
                    PauseMusic(0f);
                }
            }
        }
    }
}
