namespace Wimbledon
{
    /// <summary>
    /// The engine's settings: display, input and where the configuration file lives.
    /// </summary>
    public static class WimbledonSettings
    {
        static readonly DisplaySettings display = new DisplaySettings();
        static readonly InputSettings input = new InputSettings();

        public static DisplaySettings Display
        {
            get { return display; }
        }

        public static InputSettings Input
        {
            get { return input; }
        }

        /// <summary>
        /// The folder that holds InvasionConfig.xml: the content root.
        /// </summary>
        public static string PathPrefix
        {
            get { return StringHelper.Home; }
        }
    }
}
