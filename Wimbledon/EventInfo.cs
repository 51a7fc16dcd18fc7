using System.Collections.Generic;

namespace Wimbledon
{
    /// <summary>
    /// What a level prop makes: its event type and its parameters in file order.
    /// </summary>
    public class EventInfo
    {
        public EventInfo(EventType eventType, List<EventParameter> parameters)
        {
            EventType = eventType;
            Parameters = parameters;
        }

        public EventType EventType { get; private set; }
        public List<EventParameter> Parameters { get; private set; }
    }
}
