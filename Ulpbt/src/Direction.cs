/*
 * Pin direction, output or input, passed to Gpio setup methods.
 */
namespace Ulpbt
{
    public enum Direction
    {
        OUT,
        IN
    }
}
