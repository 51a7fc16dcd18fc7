/*
 * Pickup that makes the plasma rifle an InvasionTrooper's main weapon; other heroes get nothing.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class PlasmaRiflePickup : Pickup
    {

        public PlasmaRiflePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(16, 16), new Vector2(39, 12))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            if (!(hero is InvasionTrooper))
                return;
            InvasionTrooper trooper = (InvasionTrooper)hero;
            // A trooper whose main weapon is already a plasma rifle is left unchanged.
            if (!(trooper.MainWeapon is PlasmaRifle))
                trooper.SetMainWeapon(TrooperWeaponID.PLASMARIFLE);
        }
    }
}
