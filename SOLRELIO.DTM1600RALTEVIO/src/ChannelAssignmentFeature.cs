/*
 * Tracks the output channel B type register and answers whether channel B is set to a given output
 * type. The names in _Channels are read once from the device when the feature starts, and after
 * that read the code listens for value changes. The initial read and each change event both go
 * through UpdateChannelValues, which keeps the latest integer per register. IsFeatureEnabled maps
 * a feature name to its register, then compares the stored value with the value expected for that
 * name.
 */
using System;
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class ChannelAssignmentFeature : FeatureBase
    {
        #region "Private Variables"

        protected Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Registers to read and watch; a register is read at start only if the device
        /// configuration has a data item tag for it.
        /// </summary>
        private string[] _Channels = { "OutputChannelBTypeAssignment" };
        /// <summary>
        /// Maps each feature name to the register that decides it; all three names here share one
        /// register.
        /// </summary>
        private Dictionary<string, string> _ChannelFeatureDic = new Dictionary<string, string>();
        /// <summary>
        /// Register value that makes each feature name true; the values are distinct, so at most
        /// one of the three names is true at a time.
        /// </summary>
        private Dictionary<string, int> _ChannelValueDic = new Dictionary<string, int>();
        /// <summary>
        /// Last value seen per register; it stays empty until a read or change event supplies a
        /// value, and IsFeatureEnabled returns false until then.
        /// </summary>
        private Dictionary<string, int> _ChannelActualValueDic = new Dictionary<string, int>();
        #endregion

        #region "Constructor"

        public ChannelAssignmentFeature(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {
            _ChannelFeatureDic.Add("IsChannelBSecondaryFrequencyOutput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelBSecondaryOutput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("IsChannelBDiscreteOutput", "OutputChannelBTypeAssignment");
            _ChannelValueDic.Add("IsChannelBSecondaryFrequencyOutput", 10);
            _ChannelValueDic.Add("IsChannelBSecondaryOutput", 3);
            _ChannelValueDic.Add("IsChannelBDiscreteOutput", 4);
        }
        #endregion

        #region "Override Methods"
        /// <summary>
        /// Initialize Feature
        /// </summary>
        public override void InitializeFeature()
        {

            if (this._Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();

            foreach (var item in _Channels)
            {
                if (this._Device.FDADeviceConfiguration.GetDataItemTag(item) != null)
                {
                    items.Add(new Data.Item(item));
                }
            }

            // The feature counts as initialized once the read answers, even when the status is not
            // good; in that case no value is stored.
            _Device.ReadAsync(new OperationContext { Priority = 1 }, items, (readResposne) =>
            {
                this._IsInitialized = true;

                if (StatusCode.IsGood(readResposne.Status) && readResposne.ResultCollection != null)
                {
                    UpdateChannelValues(readResposne.ResultCollection);
                }
                // Change handlers are attached only after the initial read completes, so a change
                // that arrives earlier is not seen here.
                foreach (var item in _Channels)
                {
                    if (this._Device == null)
                    {
                        return;
                    }

                    IVariable variable = this._Device.GetOrCreateVariable(item);
                    if (variable != null)
                    {
                        variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
                    }
                }

            });
        }


        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                IVariable variable = sender as IVariable;
                if (variable != null)
                {
                    // Wraps the single changed value as a good result under the variable's name,
                    // so it can take the same path as a bulk read.
                    var item = new ItemValueResult(variable.Name);
                    item.Value = args.Value;
                    item.StatusCode = StatusCode.Good;
                    _Log.Debug("Channel Value Change update " + variable.Name + " : Value " + item.Value?.ToString());
                    var itemCollection = new ItemValueResultCollection();
                    itemCollection.Add(item);

                    UpdateChannelValues(itemCollection);
                }
            }
        }

        /// <summary>
        /// Only names listed in _Channels are stored, and a null result or null value leaves the
        /// previous value in place.
        /// </summary>
        private void UpdateChannelValues(ItemValueResultCollection resultCollection)
        {
            foreach (var item in _Channels)
            {

                if (resultCollection.Contains(item))
                {
                    var varresult = resultCollection[item];
                    if (varresult != null && varresult.Value != null)
                    {
                        _ChannelActualValueDic[item] = Convert.ToInt32(varresult.Value);
                    }
                }
            }
        }

        /// <summary>
        /// For example, a stored register value of 3 makes IsChannelBSecondaryOutput true and the
        /// other two names false. A value of 10 makes only IsChannelBSecondaryFrequencyOutput true.
        /// An unknown name, or a register that has not been read yet, gives false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            bool result = false;

            if (_ChannelFeatureDic.ContainsKey(name) && _ChannelActualValueDic.ContainsKey(_ChannelFeatureDic[name]))
            {
                // Indexing _ChannelValueDic is sound here because every key of _ChannelFeatureDic
                // was also added to _ChannelValueDic in the constructor.
                result = _ChannelActualValueDic[_ChannelFeatureDic[name]] == _ChannelValueDic[name];
            }

            _Log.Debug(" Is Feature Enabled for " + name + " result : " + result);

            return result;
        }

        #endregion
    }
}
