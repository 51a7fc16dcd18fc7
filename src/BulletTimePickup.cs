/*
 * Pickup that turns on bullet time through the inherited owner reference when collected; the
 * collecting hero itself is not used.
 */
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    public class BulletTimePickup : Pickup
    {
        public BulletTimePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(64, 64), new Vector2(11, 16))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            owner.EnableBulletTime();
        }
    }
}
