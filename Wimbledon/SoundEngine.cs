using System;
using Microsoft.Xna.Framework.Audio;

namespace Wimbledon
{
    /// <summary>
    /// Plays the game's XACT cues from the banks in Content/Audio: one-shot sounds, kept cues and
    /// one background music (BGM) cue at a time. Sound effects sit in the "Default" category and
    /// music in "Music", so effects can be paused while a menu plays its own music.
    /// </summary>
    public static class SoundEngine
    {
        #region Fields

        /// <summary>
        /// The silent cue every bank holds, played in place of a name the bank lacks.
        /// </summary>
        const string Silence = "silence";

        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;
        static AudioCategory effects;

        static string bgmName;
        static Cue bgm;

        #endregion

        #region Set up

        /// <summary>
        /// Loads the audio engine and banks. MonoGame opens them relative to the program's folder
        /// (absolute paths are refused). Called once by the host; the other members load the
        /// banks themselves if it has not been.
        /// </summary>
        public static void Initialise()
        {
            if (audioEngine != null)
            {
                return;
            }
            audioEngine = new AudioEngine("Content/Audio/Audio.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Audio/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Audio/Sound Bank.xsb");
            effects = audioEngine.GetCategory("Default");
        }

        /// <summary>
        /// Lets XACT advance its cues; runs once a frame.
        /// </summary>
        public static void Update()
        {
            Initialise();
            audioEngine.Update();
        }

        #endregion

        #region Cues

        /// <summary>
        /// Fires a cue and forgets it.
        /// </summary>
        public static void PlaySound(string name)
        {
            GetCue(name).Play();
        }

        /// <summary>
        /// A new, unplayed cue for the caller to keep (play, pause, resume, dispose). A name that
        /// is not in the bank gives the bank's "silence" cue, since callers use the cue at once.
        /// </summary>
        public static Cue GetCue(string name)
        {
            Initialise();
            try
            {
                return soundBank.GetCue(name);
            }
            catch (ArgumentException)
            {
                return soundBank.GetCue(Silence);
            }
        }

        /// <summary>
        /// Plays a kept cue again. An XACT cue plays only once, so a cue that has already been
        /// started is replaced by a fresh one of the same name.
        /// </summary>
        public static void PlayCue(ref Cue cue)
        {
            if (!cue.IsPrepared)
            {
                cue.Dispose();
                cue = GetCue(cue.Name);
            }
            cue.Play();
        }

        /// <summary>
        /// Pauses every playing sound effect (the menu that doubles as the pause menu).
        /// </summary>
        public static void DisableSoundEffects()
        {
            Initialise();
            effects.Pause();
        }

        /// <summary>
        /// Resumes the sound effects that DisableSoundEffects paused.
        /// </summary>
        public static void EnableSoundEffects()
        {
            Initialise();
            effects.Resume();
        }

        #endregion

        #region Background music

        /// <summary>
        /// Chooses the background music; PlayBGM starts it. Choosing another tune stops the
        /// current one, and choosing the current one leaves it as it is.
        /// </summary>
        public static void SetBGM(string name)
        {
            if (name == bgmName)
            {
                return;
            }
            if (bgm != null)
            {
                bgm.Stop(AudioStopOptions.Immediate);
                bgm.Dispose();
                bgm = null;
            }
            bgmName = name;
        }

        /// <summary>
        /// Starts the chosen music, or resumes it where PauseBGM left it. (A paused XACT cue
        /// still counts as playing.)
        /// </summary>
        public static void PlayBGM()
        {
            if (bgm != null && bgm.IsPaused)
            {
                bgm.Resume();
            }
            else if (bgmName != null && (bgm == null || !bgm.IsPlaying))
            {
                bgm = GetCue(bgmName);
                bgm.Play();
            }
        }

        /// <summary>
        /// Pauses the music; PlayBGM resumes it.
        /// </summary>
        public static void PauseBGM()
        {
            if (bgm != null)
            {
                bgm.Pause();
            }
        }

        /// <summary>
        /// The music cue now chosen, or null before the first PlayBGM.
        /// </summary>
        public static Cue BGM
        {
            get { return bgm; }
        }

        #endregion
    }
}
