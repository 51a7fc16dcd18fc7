namespace Wimbledon
{
    /// <summary>
    /// Something a character can ride: once attached, the rider keeps its offset from the
    /// vehicle's position.
    /// </summary>
    public abstract class Vehicle : Entity2D
    {
    }
}
