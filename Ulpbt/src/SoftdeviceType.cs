/*
 * Lists softdevice variants; Unknown comes first, so it is the default value.
 */
namespace Ulpbt
{
    public enum SoftdeviceType
    {
        Unknown,
        NoInfoStrucWithFicr,
        NoInfoStrucWithUicr,
        InfoStrucWithUicr,
        InfoStrucNoUicr
    }
}
