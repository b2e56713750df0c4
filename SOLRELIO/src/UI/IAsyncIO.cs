using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Asynchronous reads and writes of a widget; each call returns at once (with the
    /// device's IAsyncResult) and the callback gets the response.
    /// </summary>
    public interface IAsyncIO
    {
        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback);

        /// <summary>
        /// Writes the widget's hot items with the given request priority.
        /// </summary>
        void WriteHotItemsAsync(int priority, DeviceWriteCallback callback);
    }
}
