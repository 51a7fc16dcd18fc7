/*
 * Lists the top-level states that screen Update methods return, starting from None.
 */
namespace Invasion
{
    public enum GameState 
    {
        None,
        Started,
        Splash,
        MainGame,
    }
}
