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
    public class RodanProjectile
    {
        protected RodanProjectile()
        {
        }
        public RodanProjectile(BipedalCharacter owner)
        {
        }
        public Vector2[,] LightningDevs { get; set; }
        public virtual void Dispose()
        {
        }
        public virtual void Launch(Vector2 pos)
        {
        }
        public virtual void Launch(ProjType projType, Vector2 pos)
        {
        }
        public virtual void SetupLightningDev()
        {
        }
        public virtual void Update()
        {
        }
        public enum ProjType
        {
            LightningDev,
            FireStream,
        }
    }
}
