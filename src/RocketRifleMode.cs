/*
 * Integer ids for two rocket rifle fire modes.
 */
namespace Invasion
{
    public class RocketRifleMode
    {
        public const int SingleShot = 0;
        public const int BurstShot = 1;
    }
}
