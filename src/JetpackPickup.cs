/*
 * Bobbing pickup that gives the collecting hero a jetpack and switches the background music to the
 * jetpack track.
 */
using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class JetpackPickup : Pickup
    {
        public JetpackPickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(80, 80), new Vector2(48, 48))
        {

        }
        public override void Update()
        {
            // The sine of the tick value moves the tile by at most 0.05 up or down per update,
            // which makes it bob slowly.
            tile.PosY += (float)Math.Sin(TimeHelper.GetRandTicks * 0.01f) * 0.05f;
            base.Update();
        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            ((BasicHero)hero).ActivateJetPack(false);
            SoundEngine.SetBGM("inva_jetpack");
            SoundEngine.PlayBGM();
        }
    }
}
