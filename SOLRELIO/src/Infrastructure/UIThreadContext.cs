/*
 * Holds one process-wide SynchronizationContext that any code may set or read.
 */
using System.Threading;

namespace SOLRELIO.Infrastructure
{
    public class UIThreadContext
    {
        public static SynchronizationContext UIContext;
    }
}
