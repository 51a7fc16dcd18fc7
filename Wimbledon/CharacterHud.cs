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
    public class CharacterHud
    {
        protected CharacterHud()
        {
        }
        public CharacterHud(BipedalCharacter ownerHero)
        {
        }
        protected TextLayer fLayer;
        protected BipedalCharacter owner;
        protected TileLayer tLayer;
        public bool IsTropper { get; set; }
        public virtual void Dispose()
        {
        }
        protected virtual void InitBars()
        {
        }
        public virtual void SetVisible(bool isVisible)
        {
        }
        public virtual void Update()
        {
        }
        protected virtual void UpdateBars()
        {
        }
    }
}
