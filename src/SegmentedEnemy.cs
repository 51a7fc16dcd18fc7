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
    public class SegmentedEnemy : BipedalEnemy
    {
        public SegmentedEnemy(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
        }
        protected TweenActor actor;
        public TweenActor Actor { get; set; }
        public bool IsCompletelyFaded { get; set; }
        public virtual void SetFaceRight(bool value)
        {
        }
    }
}
