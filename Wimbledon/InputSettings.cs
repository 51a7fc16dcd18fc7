namespace Wimbledon
{
    /// <summary>
    /// Input options the player can change.
    /// </summary>
    public class InputSettings
    {
        public InputSettings()
        {
            Rumble = true;
        }

        public bool Rumble { get; set; }
    }
}
