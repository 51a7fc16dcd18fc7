namespace Invasion
{
    /// <summary>
    /// Actor animations the Leviathan's AI plays by purpose; they are the same indices as the
    /// wait, strike and thunder-call animations in Leviathan.
    /// </summary>
    public static class LeviathanAnimations
    {
        public const int Regular = Leviathan.anim_Wait;
        public const int Swing = Leviathan.anim_Strike;
        public const int Thunder = Leviathan.anim_ThunderCall;
    }
}
