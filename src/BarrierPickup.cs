/*
 * Pickup that activates a barrier on the hero who collects it; that hero must be a BasicHero or
 * the cast throws.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class BarrierPickup : Pickup
    {
        public BarrierPickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(96, 32), new Vector2(13, 16))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            ((BasicHero)hero).ActivateBarrier();
        }
    }
}
