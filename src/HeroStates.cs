/*
 * Adds four hero state codes, wall slide, flip, blocking and bail, numbered 5 to 8, on top of the
 * Wimbledon.State constants.
 */
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Invasion;

namespace Invasion
{
    public class HeroStates : Wimbledon.State
    {
        public const int wallSlide = 5;
        public const int flip = 6;
        public const int blocking = 7;
        public const int bail = 8;
    }
}
