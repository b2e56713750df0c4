namespace SOLRELIO.DTMOrion
{
    using System;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// The Damping Mediator class.
    /// </summary>
    internal class DampingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DampingMediator class.
        /// </summary>
        /// <param name="name">The mediator name.</param>
        /// <param name="dataConfiguration">The device configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        /// <param name="logger">The logger.</param>
        public DampingMediator(string name, IWidgetController dataConfiguration, WidgetDefinition widgetDefinition, ILogger logger)
            : base(name, dataConfiguration, widgetDefinition, logger)
        {
        }
        #endregion

        /// <summary>
        /// Handle the changes to the device
        /// </summary>
        /// <param name="source">Source object</param>
        /// <param name="eventArgs">Event arguments</param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            if (this._DeviceWidget == null || this._DeviceWidget.Device == null)
            {
                return;
            }
            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
                var newCollection = new ItemCollection();
                foreach (var itemResult in eventArgs.ItemResultCollection)
                {
                    // Only these damping items are read back. The device may adjust or round a
                    // written value, so the screen then shows what the device actually stored.
                    if (itemResult.Name == "SNS_DampingDensity" || itemResult.Name == "TemperatureInternalDamping" ||
                        itemResult.Name == "DEN_VelocityDamping" || itemResult.Name == "DEN_ViscosityDamping")
                    {
                        newCollection.Add(new Item(itemResult.Name));
                    }

                }

                // If none of the written items is a damping value, no refresh is started.
                if (newCollection.Count > 0)
                {
                    this._DeviceWidget.RefreshAsync(newCollection, 0);
                }

            }
        }
    }
}
