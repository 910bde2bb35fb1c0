/*
 * Serial parameter whose GetParameter returns the exact baud rate text given to its constructor.
 */
namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialBaudRateParameter : AbstractCommandParameter
    {
        private readonly string _value = string.Empty;

        public SerialBaudRateParameter(string value)
        {
            _value = value;
        }

        public override string GetParameter()
        {
            return _value;
        }
    }
}
