using System;
using System.Linq;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Creates a configured class (wizard page, mediator, operation) by its type. Such classes take
    /// their logger last, as an NLog.Logger (parts of the NLog family) or as an ILogger (the
    /// others); the constructor that fits the given leading arguments and one of those loggers is
    /// used, else the one that takes just the leading arguments. An ILogger taker gets the given
    /// logger (the device's), or this part's log when there is none.
    /// </summary>
    internal static class LoggedInstance
    {
        public static object Create(Type type, ILogger logger, params object[] arguments)
        {
            Type[] leading = arguments.Select(a => a == null ? typeof(object) : a.GetType()).ToArray();
            foreach (var constructor in type.GetConstructors())
            {
                var parameters = constructor.GetParameters();
                if (parameters.Length != arguments.Length + 1 || !Fits(parameters, leading))
                {
                    continue;
                }
                Type loggerType = parameters[arguments.Length].ParameterType;
                if (loggerType == typeof(NLog.Logger))
                {
                    return constructor.Invoke(arguments.Concat(new object[] { Log.Logger }).ToArray());
                }
                if (loggerType == typeof(ILogger))
                {
                    return constructor.Invoke(arguments.Concat(new object[] { logger ?? new Logger(Log.Logger) }).ToArray());
                }
            }
            return Activator.CreateInstance(type, arguments);
        }

        private static bool Fits(System.Reflection.ParameterInfo[] parameters, Type[] leading)
        {
            for (int i = 0; i < leading.Length; i++)
            {
                if (!parameters[i].ParameterType.IsAssignableFrom(leading[i]) && leading[i] != typeof(object))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
