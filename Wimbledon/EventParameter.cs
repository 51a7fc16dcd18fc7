namespace Wimbledon
{
    /// <summary>
    /// One parameter of a level prop, as written in the level file.
    /// </summary>
    public class EventParameter
    {
        public EventParameter(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
