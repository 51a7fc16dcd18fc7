using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Two-player HUD text that counts down, in whole seconds, while its hero waits to be revived
    /// beside the other one, and is hidden the rest of the time.
    /// </summary>
    public class RespawnCounter2P : AnimatedText
    {
        protected BasicHero ownerHero;

        public Alignment Alignment { get; set; }

        public RespawnCounter2P(SpriteFont font, string text, Vector2 pos, BasicHero ownerHero)
            : base(font, text, pos)
        {
            this.ownerHero = ownerHero;
            Visible = false;
        }

        /// <summary>
        /// Follows the hero's revive countdown (in milliseconds) once a frame.
        /// </summary>
        public void Update()
        {
            Visible = ownerHero.IsWaitingRespawn;
            if (Visible)
            {
                int seconds = (int)Math.Ceiling(Math.Max(ownerHero.ReviveCountdown, 0f) / 1000f);
                Text = "RESPAWN IN " + seconds;
            }
        }
    }
}
