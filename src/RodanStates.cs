/*
 * Defines unique, consecutive integer ids 0 to 8 for named AI states, from waiting to the sonic
 * boom, in a class that implements the IAIStates interface.
 */
namespace Invasion
{
    public class RodanStates : Wimbledon.IAIStates
    {
        public const int Wait                           = 0;
        public const int DrawSword                      = 1;
        public const int ElementalStrike                = 2;
        public const int Uppercut                       = 3;
        public const int Run                            = 4;
        public const int SmokeTeleport                  = 5;
        public const int Slash                          = 6;
        public const int SummonUniverse                 = 7;
        public const int SonicBoom                      = 8;

        public RodanStates()
        {
        }
    }
}
