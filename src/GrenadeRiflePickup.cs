/*
 * Pickup that gives a grenade launcher to an InvasionTrooper; any other hero collects it with no
 * effect.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class GrenadeRiflePickup : Pickup
    {
        public GrenadeRiflePickup(Vector2 origPos, ObjectLayer objectLayer)
            : base(origPos, objectLayer, new Vector2(0, 47), new Vector2(41, 12))
        {

        }
        protected override void OnCollect(BipedalCharacter hero)
        {
            if (!(hero is InvasionTrooper))
                return;
            InvasionTrooper trooper = (InvasionTrooper)hero;
            // A trooper holding the plasma rifle keeps it: the launcher becomes the secondary
            // weapon and is switched to. Otherwise it replaces the main weapon.
            if (trooper.MainWeapon is PlasmaRifle)
            {
                trooper.SetSecondaryWeapon(TrooperWeaponID.GRENADELAUNCHER);
                trooper.SwitchWeapon();
            }
            else
                trooper.SetMainWeapon(TrooperWeaponID.GRENADELAUNCHER);
        }
    }
}
