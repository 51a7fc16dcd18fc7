/*
 * Names the integer fire-mode value for the grenade rifle's cluster shot.
 */
namespace Invasion
{
    public class GrenadeRifleMode
    {
        public const int ClusterShot    = 0;

    }
}
