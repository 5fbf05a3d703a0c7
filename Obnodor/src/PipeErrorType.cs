/*
 * Names five pipe error categories with fixed integer codes zero through four.
 */
namespace Obnodor
{
    public enum PipeErrorType
    {
        UndefinedError = 0,

        InvalidDataSize = 1,

        AttError = 2,

        InvalidPipe = 3,

        FatalError = 4
    }
}
