using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// Base of the device commands of the protocol drivers.
    /// </summary>
    public abstract class Command
    {
        protected ILogger _Log;

        public string Name { get; set; }

        protected Command(ILogger logger)
        {
            _Log = logger;
        }

        protected Command(NLog.Logger logger)
            : this(new Logger(logger))
        {
        }
    }
}
