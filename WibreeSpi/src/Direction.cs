/*
 * Names the two pin directions, OUT as 0 and IN as 1.
 */
namespace WibreeSpi
{
    public enum Direction
    {
        OUT = 0,
        IN = 1
    };
}
