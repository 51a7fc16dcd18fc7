namespace Invasion
{
    /// <summary>
    /// Trooper animation ids as the grenade rifle names them; the numbers are the trooper's own
    /// animation ids (hero.xml).
    /// </summary>
    public enum AnimState
    {
        Idle = 0,
        Jump = 4,
        JumpShot = 6,
        Run = 8,
        CrouchFire = 10,
        Downshot = 24,
        DiagUpShot = 26,
        UpShot = 28,
        CrouchProne = 30,
        CrouchMove = 32,
        CrouchShot = 50,
        DiagDownShot = 52,
    }
}
