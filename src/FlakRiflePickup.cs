/*
 * Pickup that gives a flak rifle to an InvasionTrooper; any other hero collects it with no effect.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class FlakRiflePickup : Pickup
    {
        public FlakRiflePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(47, 47), new Vector2(50, 15))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            if (!(hero is InvasionTrooper))
                return;
            InvasionTrooper trooper = (InvasionTrooper)hero;
            // A trooper holding the plasma rifle keeps it: the flak rifle becomes the secondary
            // weapon and is switched to. Otherwise it replaces the main weapon.
            if (trooper.MainWeapon is PlasmaRifle)
            {
                trooper.SetSecondaryWeapon(TrooperWeaponID.FLAKRIFLE);
                trooper.SwitchWeapon();
            }
            else
                trooper.SetMainWeapon(TrooperWeaponID.FLAKRIFLE);
        }
    }
}
