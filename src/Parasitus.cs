using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class Parasitus : Game
    {
        public Parasitus()
        {
        }
        public static int CurrentUnlockedCombo { get; set; }
        public static bool EnableTutorialMode { get; set; }
        public static Difficulty GameDifficulty { get; set; }
        public GameScreen GameScreen { get; set; }
        public static bool HasSeenNagScreen { get; set; }
        public static bool IsShowingBuy { get; set; }
        public static bool KilledMountainWorm { get; set; }
        public static bool KilledTowerWorm { get; set; }
        public static bool OpenTrialScreen { get; set; }
        public static bool Player1IsTrooper { get; set; }
        public static bool Player2IsTrooper { get; set; }
        public SpriteBatch SpriteBatch { get; set; }
        public static bool UnlockedTrooper { get; set; }
        public static bool WasTrial { get; set; }
        public virtual void RequestStorageDeviceAsync(StorageReadyCallback callback, bool forcePrompt)
        {
        }
    }
}
