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
    public class LauncherShell
    {
        protected LauncherShell()
        {
        }
        public LauncherShell(BasicHero ownerCharacter)
        {
        }
        public virtual void Launch(Vector3 shellPos, bool faceRight)
        {
        }
        public virtual void Update(float timeDelta)
        {
        }
    }
}
