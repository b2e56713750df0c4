/*
 * Tracks whether the device's DiscreteBatchFlowSource value is 0, which the code's comments call
 * mass, and reports that flag for any feature name asked. InitializeFeature starts an asynchronous
 * read of the item, then applies the value the device variable already holds and subscribes to its
 * changes. The read callback, the cached value and the change handler all write the same flag, so
 * the latest one decides the answer.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;

namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Tells whether the discrete batch flow source is mass
    /// </summary>
    class IsBatchSourceMassEnabled : FeatureBase, IFeature
    {
        #region Fields

        /// <summary>
        /// Stays false until a source value of 0 is seen by any of the three update paths.
        /// </summary>
        private bool _IsBatchSourceMass = false;

        #endregion
        #region Constructor
        public IsBatchSourceMassEnabled(string value, IDevice device, NLog.Logger logger)
            : base(value, device, logger)
        {

        }



        #endregion
        #region Methods
        public override void InitializeFeature()
        {
            if (_Device == null) return;

            ItemCollection itemCollection = new ItemCollection();

            itemCollection.Add(new Item("DiscreteBatchFlowSource"));


            _Device.ReadAsync(new OperationContext() { Priority = OperationPriority.Normal }, itemCollection, (readResponse) =>
            {
                // Initialization is flagged when the read answers, even when no value came back.
                _IsInitialized = true;

                if (readResponse != null && readResponse.ResultCollection != null && (readResponse.ResultCollection["DiscreteBatchFlowSource"].Value != null))
                {
                    // The value is compared as text, so a numeric 0 and the string "0" both count
                    // as mass. Any other non-null value, for example 1, clears the flag.
                    if (readResponse.ResultCollection["DiscreteBatchFlowSource"].Value.ToString() == "0")//Mass
                    {
                        _IsBatchSourceMass = true;
                    }
                    else
                    {
                        _IsBatchSourceMass = false;
                    }
                }
            });

            IVariable discreteBatchFlowSource = _Device.GetOrCreateVariable("DiscreteBatchFlowSource");
            if (discreteBatchFlowSource != null)
            {
                // Unlike the read callback and the change handler, a null cached value here clears
                // the flag instead of leaving it as it was.
                if (discreteBatchFlowSource.Value != null && (discreteBatchFlowSource.Value.ToString() == "0"))//Mass
                {
                    _IsBatchSourceMass = true;
                }
                else
                {
                    _IsBatchSourceMass = false;
                }

                // Later changes of the variable reach OnBatcherFlowSourceValueChanged for the life
                // of this object.
                discreteBatchFlowSource.ValueChanged += OnBatcherFlowSourceValueChanged;
            }
        }

        private void OnBatcherFlowSourceValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null argument or null value is ignored, so the last known source is kept.
            if (args != null && args.Value != null)
            {
                if (args.Value.ToString() == "0")//Mass
                {
                    _IsBatchSourceMass = true;
                }
                else
                {
                    _IsBatchSourceMass = false;
                }
            }

        }

        #endregion

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored and no license is checked. The result is the last source state
            // seen.
            return _IsBatchSourceMass;
        }

        #endregion

        #region IFeature Members

        /// <summary>
        /// Forwards to FeatureBase, so both views share one initialization flag and one set of
        /// FeatureChanged subscribers.
        /// </summary>
        bool SOLRELIO.Feature.IFeature.IsInitialized
        {
            get { return base.IsInitialized; }
            set { base.IsInitialized = value; }
        }

        event FeatureChangedDelegate SOLRELIO.Feature.IFeature.FeatureChanged
        {
            add { base.FeatureChanged += value; }
            remove { base.FeatureChanged -= value; }
        }

        #endregion
    }
}
