using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The bike boss's arena: the trooper gets a bike of his own to steer (the escape's bike is
    /// ridden locked and scrolling) while the far door (Barrier2) is shut; once the beaten boss
    /// has opened it the bike speeds up to leave, and riding past the door ends the Factory
    /// stage.
    /// </summary>
    public class BikeEscape4Event : Event
    {
        /// <summary>
        /// The scroll speed the bike leaves the arena at, as it rode through the last area.
        /// </summary>
        protected const float leavingSpeed = 3;

        protected Entity2D door;

        /// <summary>
        /// The trooper riding the bike into the arena, or null.
        /// </summary>
        protected InvasionTrooper trooper;
        protected bool leaving;

        public BikeEscape4Event(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            door = sourceMap.FindObject("Barrier2");
            trooper = owner.Heroes[0].Character as InvasionTrooper;
            if (trooper != null && trooper.BikeActivated)
            {
                trooper.ActivateBike();
            }
            else
            {
                trooper = null;
            }
        }

        public override void Update()
        {
            if (door.IsActive)
            {
                return;
            }
            if (trooper != null && !leaving)
            {
                leaving = true;
                trooper.ScrollBike();
                trooper.SetScrollSpeed(leavingSpeed);
            }
            if (owner.Heroes[0].Character.PosX > door.PosX)
            {
                GameScreen.ChangeStage("Sewer");
                isActive = false;
            }
        }
    }
}
