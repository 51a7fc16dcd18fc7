/*
 * Sends the game to the "TownRuins" stage once the hero walks past X -152 on the left edge, then
 * deactivates the event.
 */
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    public class LongBridgeEvent : Event
    {
        public LongBridgeEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
        }

        public override void Update()
        {
            // -120 - 32 is -152, so the hero must step well past the map's left side.
            if (owner.Heroes[0].Character.PosX < (-120 - 32))
            {
                GameScreen.ChangeStage("TownRuins", false);
                isActive = false;
            }
        }
    }
}
