using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// The bike boss's arena: the trooper's bike stops scrolling while the far door (Barrier2)
    /// is shut; once the beaten boss has opened it the bike speeds up to leave, and riding past
    /// the door ends the Factory stage.
    /// </summary>
    public class BikeEscape4Event : Event
    {
        /// <summary>
        /// The scroll speed the bike leaves the arena at, as it rode through the last area.
        /// </summary>
        protected const float leavingSpeed = 3;

        protected Entity2D door;

        public BikeEscape4Event(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            door = sourceMap.FindObject("Barrier2");
            SetScrollSpeed(0);
        }

        protected void SetScrollSpeed(float speed)
        {
            InvasionTrooper trooper = owner.Heroes[0].Character as InvasionTrooper;
            if (trooper != null && trooper.BikeActivated)
            {
                trooper.SetScrollSpeed(speed);
            }
        }

        public override void Update()
        {
            if (door.IsActive)
            {
                return;
            }
            SetScrollSpeed(leavingSpeed);
            if (owner.Heroes[0].Character.PosX > door.PosX)
            {
                GameScreen.ChangeStage("Sewer");
                isActive = false;
            }
        }
    }
}
