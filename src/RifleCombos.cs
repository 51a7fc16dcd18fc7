namespace Invasion
{
    /// <summary>
    /// How many combos the player has unlocked (Parasitus.CurrentUnlockedCombo); the unlocked
    /// moves screen shows one 32 pixel row of its sheet per combo.
    /// </summary>
    public static class RifleCombos
    {
        public const int NoCombo = 0;
    }
}
