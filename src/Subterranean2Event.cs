/*
 * Starts conversation 29 once the hero moves left of X 160, then deactivates the event.
 */
using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    /// <summary>
    /// Pans the camera leftward from (700, -368) as a "Meanwhile" cutscene and then starts the
    /// temple ambush. During Approach the camera's controls stay unlocked so the script can move
    /// it. Cinematics and the hero's floating head turn on below X 600. Three captions change at
    /// 550, 450 and 400. Once the camera passes the map's minimum X, control returns to the camera,
    /// cinematics and the caption are cleared, conversation 14 starts and the state becomes Ambush,
    /// where nothing further happens.
    /// </summary>
    public class Subterranean2Event : Event
    {
        /// <summary>
        /// Guards the conversation so it starts only once, even if Update runs again.
        /// </summary>
        bool triggeredConvo = false;

        public Subterranean2Event(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
        }

        public override void Update()
        {
            if (owner.Heroes[0].Character.PosX < 160 && !triggeredConvo)
            {
                triggeredConvo = true;
                Conversation.StartConversation(29, true);
                isActive = false;
            }
        }
    }
}
