/*
 * Holds constants: a slide state id (9) added to the engine's State, and integer ids for four
 * trooper weapons.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Invasion
{
    public class InvasionTrooperState : Wimbledon.State
    {

        #region Declarations

        public const int slide = 9;
        #endregion        
    }

    public class TrooperWeaponID
    {
        public const int PLASMARIFLE = 0;
        public const int ROCKETRIFLE = 1;
        public const int FLAKRIFLE = 2;
        public const int GRENADELAUNCHER = 3;
    }
}
