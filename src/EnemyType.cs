/*
 * Declares the enemy kinds as an internal enum, a per-player save record holding a life count and
 * integer primary and secondary weapon indices, and three shot types: a standard shot and two
 * alternates.
 */
namespace Invasion
{
    enum EnemyType
    {
        Sentry,
        MachineGunner,
        Cypher,
        BazookaSentry,
        Rodan,
        Runner,
        Frank,
        FrankJetpack,
        Worm,
        Zombie,
        Behemoth,
        Gargoyle,
        Shepherd,
        ShieldKnight,
        CorpseZombie,
        Leviathan,
        Praxus,

        Doppelganger,
        Tank,
        Cyclops,
        Ghoul,
        Bird,
        Bateman,
        Turret,
        RunnerTurret,
        GrenadeSentry,
        RushingGhoul,
        TargetDummy

    }

    public struct PlayerSaveState 
    {
        public int numLives;
        public int primaryWeapon;
        public int secondaryWeapon;
    }

    public enum ShotType 
    {
        Standard,
        Alternate,
        SecondAlternate
    }
}
