using SOLRELIO.Common;
using SOLRELIO.Core;

namespace SOLRELIO.Network
{
    /// <summary>
    /// Creates or reuses the channel for a set of connection properties; named by a channel
    /// definition when the channel needs more than the factory's default handling.
    /// </summary>
    public interface IChannelProvider
    {
        IChannel GetOrCreateChannel(OperationContext context, NamedProperties connectionProperties,
            IDPIApplication solrelioApplication, out DiagnosticInfo diagnosticInfo);
    }
}
