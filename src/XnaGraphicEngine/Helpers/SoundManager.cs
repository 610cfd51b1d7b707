/*
 * A static wrapper around XACT audio that keeps one shared AudioEngine, WaveBank and SoundBank for
 * the whole game. Init must run first: the volume setter, PlaySound and PlaySoundOnce return
 * quietly until the sound bank exists. PlaySoundOnce keeps a list of cues it started so that a
 * named sound never overlaps itself. PlayBGSound keeps a single background cue and swaps it when a
 * different name is requested.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace XnaGraphicEngine.Helpers
{
    class SoundManager
    {
        /// <summary>
        /// Null until Init; the volume setter checks it so that a call made before Init changes
        /// nothing.
        /// </summary>
        private static AudioEngine audioEngine = null;
        private static WaveBank waveBank = null;
        private static SoundBank soundBank = null;
        private static Cue curBGSound = null;
        /// <summary>
        /// Holds cues started by PlaySoundOnce; finished ones are pruned at the start of each
        /// PlaySoundOnce call.
        /// </summary>
        private static List<Cue> playingCue = new List<Cue>();

        public static void Init(string strAudioEngine, string strWaveBank, string strSoundBank)
        {
            audioEngine = new AudioEngine(strAudioEngine);
            waveBank = new WaveBank(audioEngine, strWaveBank);
            soundBank = new SoundBank(audioEngine, strSoundBank);
            // Cues from an earlier Init are dropped so they are not compared against the new bank.
            playingCue.Clear();
        }
        private static float fAllSoundVolume = 1;
        public static float All_SOUND_VOLUME
        {
            get { return fAllSoundVolume; }
            set
            {
                // Negative values and calls before Init are ignored and leave the stored volume as
                // it was; no upper bound is checked.
                if (value < 0 || audioEngine == null)
                    return;
                fAllSoundVolume = value;

                audioEngine.GetCategory("Default").SetVolume(value);
            }
        }

        public static void PlaySound(string name)
        {
            if (soundBank == null)
                return;

            // A new cue is fetched on every call, so several plays of the same name can overlap.
            Cue cue = soundBank.GetCue(name);
            cue.Play();
        }

        public static void PlaySoundOnce(string name)
        {
            if (soundBank == null)
                return;

            // Finished cues are gathered first and removed afterwards, because removing from a
            // List inside its own foreach throws.
            List<Cue> deleteC = new List<Cue>();
            foreach (Cue cue in playingCue)
            {
                if (!cue.IsPlaying)
                    deleteC.Add(cue);
            }
            foreach (Cue cue in deleteC)
            {
                playingCue.Remove(cue);
            }

            // If a cue with this name is still playing, the request is dropped.
            foreach (Cue cue in playingCue)
            {
                if (cue.Name == name)
                    return;
            }

            Cue c2 = soundBank.GetCue(name);
            c2.Play();
            playingCue.Add(c2);
        }

        public static void PlayBGSound(string name)
        {
            // Same name still playing: nothing happens. Same name but finished: a fresh cue is
            // fetched and played. Different name: the old cue stops as authored and the new one
            // starts.
            if (curBGSound != null)
            {
                if (curBGSound.Name == name)
                {
                    if (!curBGSound.IsPlaying)
                    {
                        curBGSound = soundBank.GetCue(name);
                        curBGSound.Play();
                    }
                }
                else
                {
                    curBGSound.Stop(AudioStopOptions.AsAuthored);
                    curBGSound = soundBank.GetCue(name);
                    curBGSound.Play();
                }
            }
            else
            {
                curBGSound = soundBank.GetCue(name);
                curBGSound.Play();
            }
        }

        public static bool BGSoundIsPlay()
        {
            if (curBGSound == null)
                return false;
            return curBGSound.IsPlaying;
        }

        public static string GetBGSoundName()
        {
            // Returns the literal text "null" when no background cue has been started.
            if (curBGSound == null)
                return "null";
            else
                return curBGSound.Name;
        }
    }
}
