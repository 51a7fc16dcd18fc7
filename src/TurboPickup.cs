/*
 * Pickup that puts the collecting hero into turbo mode; the hero must be a BasicHero or the cast
 * throws.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class TurboPickup : Pickup
    {
        public TurboPickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(96, 0), new Vector2(14, 17))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            ((BasicHero)hero).SetTurboMode();
        }
    }
}
