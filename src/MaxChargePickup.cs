/*
 * Pickup that calls SetMaxCharge on the collecting hero; a hero that is not a BasicHero makes the
 * cast throw.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class MaxChargePickup : Pickup
    {
        public MaxChargePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(32, 96), new Vector2(13, 16))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            ((BasicHero)hero).SetMaxCharge();
        }
    }
}
