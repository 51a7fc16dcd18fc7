/*
 * Pickup that gives a rocket rifle to an InvasionTrooper; any other hero collects it with no
 * effect.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class RocketRiflePickup : Pickup
    {
        public RocketRiflePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(16, 32), new Vector2(37, 15))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            if (!(hero is InvasionTrooper))
                return;
            InvasionTrooper trooper = (InvasionTrooper)hero;
            // A trooper holding the plasma rifle keeps it: the rocket rifle becomes the secondary
            // weapon and is switched to. Otherwise it replaces the main weapon.
            if (trooper.MainWeapon is PlasmaRifle)
            {
                trooper.SetSecondaryWeapon(TrooperWeaponID.ROCKETRIFLE);
                trooper.SwitchWeapon();
            }
            else
                trooper.SetMainWeapon(TrooperWeaponID.ROCKETRIFLE);
        }
    }
}
