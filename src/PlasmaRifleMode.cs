/*
 * Two integer firing-mode ids: MachineGun is 0 and WaveShot is 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Wimbledon;
namespace Invasion
{
    public class PlasmaRifleMode
    {
        public const int MachineGun = 0;
        public const int WaveShot = 1;
    }
}
