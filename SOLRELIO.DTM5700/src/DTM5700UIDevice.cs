/*
 * Provides the 5700 UI device. At construction it hands a HART configuration change manager to the
 * base class. Before a write, it checks the phys_write_locking item among each widget's hot items.
 * ExpireCache is delegated to the owning application.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700
{
    public class DTM5700UIDevice : DTMUIDevice
    {
        public I5700DeviceDtm DeviceDTM { get; set; }

        public DTM5700UIDevice(IDPIContainer container, IDataSource dataSource, ILogger logger)
            : base(container, dataSource, logger)
        {
            _Log = logger;
            // The change manager is built around this device and then handed to the base class
            // through InitializeConfigChangeManager.
            var configChangeManager = new HARTConfigChangeManager(this, 15, logger);
            this.InitializeConfigChangeManager(configChangeManager);
        }

        /// <summary>
        /// Walks the widgets in order and stops at the first one whose phys_write_locking is 0. For
        /// that widget it queues a write of 0 and returns false. Otherwise the last widget examined
        /// sets the result to true, and with no widgets the result is false. Example: widget A
        /// lacks the item (true), then widget B has 0, so the write is queued and false is
        /// returned.
        /// </summary>
        public override bool ValidateBeforeWrite()
        {
            bool val = false;

            foreach (IWidgetController widget in WidgetCollection)
            {
                var itemValues = widget.GetHotItems();
                if (itemValues.Contains("phys_write_locking"))
                {
                    if (Convert.ToInt16(itemValues["phys_write_locking"].Value) == 0)
                    {
                        val = false;
                        itemValues.Clear();
                        itemValues.Add(new ItemValue("phys_write_locking", 0));
                        // The write is fire-and-forget: the method does not wait for it, and the
                        // callback ignores the response.
                        WriteAsync(new OperationContext(), itemValues, (writeResponse) => { });
                        break;
                    }
                    else
                    {
                        val = true;
                    }
                }
                else
                {
                    val = true;
                }
            }

            return val;
        }

        /// <summary>
        /// Returns false when there is no application object.
        /// </summary>
        public override bool ExpireCache()
        {
            bool cacheState = false;
            if (_Application != null)
            {
                cacheState = _Application.ExpireCache();
            }
            return cacheState;
        }


    }

}
