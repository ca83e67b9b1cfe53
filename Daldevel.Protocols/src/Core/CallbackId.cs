namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the serial engine reads; the numbers are those of StringId and ValueId.
    /// </summary>
    internal enum CallbackId
    {
        GET_SERIAL_PORT_NAME = StringId.SERIAL_PORT,
        GET_SERIAL_BAUD_RATE = ValueId.SERIAL_SPEED,
        GET_SERIAL_DATA_BITS = ValueId.SERIAL_DATA_BITS,
        GET_SERIAL_STOP_BITS = ValueId.SERIAL_STOP_BITS,
        GET_SERIAL_PARITY = ValueId.SERIAL_PARITY,
        GET_SERIAL_FLOW_CONTROL = ValueId.SERIAL_FLOW_CONTROL,
    }
}
