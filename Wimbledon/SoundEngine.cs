using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public static class SoundEngine
    {
        public static void DisableSoundEffects()
        {
        }
        public static void EnableSoundEffects()
        {
        }
        public static Cue GetCue(string name)
        {
            return default;
        }
        public static void PauseBGM()
        {
        }
        public static void PlayBGM()
        {
        }
        public static void PlayCue(ref Cue cue)
        {
        }
        public static void PlaySound(string name)
        {
        }
        public static void SetBGM(string name)
        {
        }
    }
}
