namespace Wimbledon
{
    /// <summary>
    /// A player-controlled character as the engine and the screens see it.
    /// </summary>
    public interface Hero
    {
        BipedalCharacter Character { get; }
        GameControls Controls { get; }
        int EnemiesKilled { get; }
        int FullCharges { get; }
        float Health { get; }
        bool IsDead { get; }
        int Lives { get; }
        PlayerDevice PlayerDevice { get; }
        bool TakeDamage(IGiver giver, float damage, bool stun);
    }
}
