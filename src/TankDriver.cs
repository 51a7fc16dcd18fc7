using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// A character that rides in a tank; the tank's own hitboxes do not stop the driver's shots.
    /// </summary>
    public abstract class TankDriver : BipedalCharacter
    {
        protected BipedalCharacter ownerTank;

        public BipedalCharacter OwnerTank
        {
            get
            {
                return ownerTank;
            }
        }

        public TankDriver(ObjectLayer objectLayer, int maximumHealth, BipedalCharacter tank)
            : base(objectLayer, maximumHealth)
        {
            ownerTank = tank;
        }
    }
}
