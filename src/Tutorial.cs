namespace Invasion
{
    /// <summary>
    /// The type of TutorialScreen's tutorial field; the screen keeps its pages and goals itself.
    /// </summary>
    public class Tutorial
    {
    }
}
