using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A placed level prop (an enemy spawner, a pickup, a hazard...), handed to the object layer's
    /// event interpreter when its map loads.
    /// </summary>
    public class EventProp
    {
        public EventProp(string name, Vector2 pos, EventInfo eventInfo)
        {
            Name = name;
            Pos = pos;
            EventInfo = eventInfo;
        }

        public EventInfo EventInfo { get; private set; }
        public string Name { get; private set; }
        public Vector2 Pos { get; private set; }
    }
}
