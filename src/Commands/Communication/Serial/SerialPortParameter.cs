/*
 * Serial parameter whose GetParameter returns the exact port text given to its constructor.
 */
namespace NORRILIA.Commands.Communication.Serial
{
    public class SerialPortParameter : AbstractCommandParameter
    {
        private readonly string _value = string.Empty;

        public SerialPortParameter(string value)
        {
            _value = value;
        }

        public override string GetParameter()
        {
            return _value;
        }
    }
}
