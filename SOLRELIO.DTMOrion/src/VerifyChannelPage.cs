/*
 * Chooses the next wizard route from the device's output channel B assignment, which is read
 * synchronously when the flow is requested. A value of 3, or a null value, leads to mAOutputsFlow,
 * while 8 and 4 lead to ma1Flow.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTMOrion
{
    class VerifyChannelPage : MethodPage
    {
        public VerifyChannelPage(ILogger logger) 
            : base(logger) 
        {}

        public override void GetFlow(GenericCallback callback)
        {
            // Without a controller or device, the method returns without invoking the callback.
            if (Controller==null || Controller.Device==null)
                return;          

            ItemCollection itemCol = new ItemCollection();
            itemCol.Add(new Data.Item("OutputChannelBTypeAssignment"));

            ItemValueResultCollection dataCol = null;
            DiagnosticInfoCollection info = null;

            dataCol = Controller.Device.ReadSync(new OperationContext(), itemCol, out info);
            if (dataCol != null && dataCol.Contains("OutputChannelBTypeAssignment"))
            {
                
                if (dataCol["OutputChannelBTypeAssignment"].Value == null)
                {
                    _Log.Debug("VerifyChannelPage :: GetFlow : OutputChannelBTypeAssignment is NULL. callback mAOutputsFlow.");
                    callback("mAOutputsFlow");
                    return;
                }

                string outputChannelBesc = dataCol["OutputChannelBTypeAssignment"].Value.ToString();
                // Values are compared as strings, so any other value, or a read result that lacks
                // the item, returns without invoking the callback.
                switch (outputChannelBesc)
                {
                    case "3":
                        callback("mAOutputsFlow");
                        break;
                    case "8":
                    case "4":
                        callback("ma1Flow");
                        break;

                }

            }

        }
    }
}
