/*
 * Declares a parameterless handler that signals that serial data has arrived.
 */
namespace Ulpbt
{
    public delegate void UlpbtSerialDataReceivedEventHandler();
}
