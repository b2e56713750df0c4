/*
 * Pairs a command name with a read-only flag. The constructors that take a name reject null or
 * empty names through Guard. The parameterless constructor and the setters accept any value, so by
 * default the name is null and IsReadOnly is false.
 */
using SOLRELIO.Util;

namespace SOLRELIO.HART
{
    public class HartCommandInfo
    {
        public HartCommandInfo()
        {
        }

        public HartCommandInfo(string commandName)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            _CommandName = commandName;
        }

        public HartCommandInfo(string commandName, bool isReadOnly)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            _CommandName = commandName;
            _IsReadOnly = isReadOnly;
        }

        private string _CommandName;
        private bool _IsReadOnly;


        public string CommandName
        {
            get { return _CommandName; }
            set { _CommandName = value; }
        }

        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set { _IsReadOnly = value; }
        }

    }
}
