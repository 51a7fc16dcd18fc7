using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Trooper state ids as the grenade rifle names them: the same states as the engine's
    /// CharacterStates, which PlasmaRifle tests at the same places.
    /// </summary>
    public enum InvasionState
    {
        Crouching = CharacterStates.Crouching,
        Unstable = CharacterStates.OnWall,
    }
}
