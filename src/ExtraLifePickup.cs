/*
 * Pickup that calls AddLife on the collecting hero, cast to BasicHero.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class ExtraLifePickup : Pickup
    {
        /// <summary>
        /// The first vector depends on whether the first hero's character is an InvasionTrooper, so
        /// Heroes needs at least one entry at construction.
        /// </summary>
        public ExtraLifePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, objectLayer.Heroes[0].Character is InvasionTrooper?
            new Vector2(112, 64) : new Vector2(96, 64), new Vector2(14, 16))
        {
        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            ((BasicHero)hero).AddLife();
        }
    }
}
