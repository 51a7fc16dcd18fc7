namespace Wimbledon
{
    /// <summary>
    /// Turns level props into events. The engine has no prop types of its own: the game derives
    /// from this, builds its events in InterpretProp and adds them to the map.
    /// </summary>
    public class EventPropInterpreter
    {
        /// <summary>
        /// Interprets one prop of the map being loaded.
        /// </summary>
        public void Interpret(ObjectLayer objectLayer, EventProp prop, Map sourceMap)
        {
            InterpretProp(objectLayer, prop, sourceMap);
        }

        /// <summary>
        /// Makes the prop's events; the base knows no prop, so it makes none.
        /// </summary>
        protected virtual void InterpretProp(ObjectLayer objectLayer, EventProp prop, Map sourceMap)
        {
        }
    }
}
