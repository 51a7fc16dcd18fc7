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
    public class MineLauncher
    {
        protected MineLauncher()
        {
        }
        public MineLauncher(BipedalCharacter ownerCharacter)
        {
        }
        public bool ForceUseAll { get; set; }
        public int MinesInUse { get; set; }
        public bool StraightDown { get; set; }
        public virtual void DeactivateAll()
        {
        }
        public virtual void LaunchMine(Vector3 pos, bool faceRight)
        {
        }
        public virtual void PrepareLaunch()
        {
        }
        public virtual void SwitchModes()
        {
        }
        public virtual void Update()
        {
        }
    }
}
