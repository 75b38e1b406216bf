/*
 * An enum of four directions, left, right, up and down, with default values 0 to 3.
 */
namespace Melnolio.Credit.Banner.View
{
    /// <summary>
    /// Toward.
    /// </summary>
    public enum Toward
    {
        LEFT,
        RIGHT,
        UP,
        DOWN
    }
}
