/*
 * Extends the hero state constants with a charge state numbered 7.
 */
namespace Invasion
{
    public class CoatStates : HeroStates
    {
        public const int charge = 7;
    }
}
