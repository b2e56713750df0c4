/*
 * Reports which primary network protocol the device uses, based on the primary protocol register.
 * The register value is taken from the cached variable at start, from an asynchronous read, and
 * from change events. All three write one integer. IsFeatureEnabled compares that integer with a
 * fixed code for each protocol name.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using NLog;

namespace SOLRELIO.DTM1600RALTEVIO
{
    internal class PrimaryProtocolFeatures : FeatureBase
    {
        /// <summary>
        /// Starts at -1, which matches none of the protocol codes, so every name reports false
        /// until a value arrives.
        /// </summary>
        private int _PrimaryProtocol = -1;
        protected Logger _Log = LogManager.GetCurrentClassLogger();
        public PrimaryProtocolFeatures(string value, IDevice device, Logger logger)
            : base(value, device, logger)
        {
        }
        public override void InitializeFeature()
        {
            if (this._Device == null)
            {
                return;
            }

            ItemCollection items = new ItemCollection();
            items.Add(new Data.Item("PrimaryProtocol"));

            _Device.ReadAsync(new OperationContext { Priority = 0 }, items, (readResponse) =>
            {
                this._IsInitialized = true;

                // Unlike the other register features, this checks that the result contains the
                // item before indexing it.
                if ((readResponse != null) && (readResponse.ResultCollection != null) && (readResponse.ResultCollection.Contains("PrimaryProtocol")) && (readResponse.ResultCollection["PrimaryProtocol"].Value != null))
                {
                    this.UpdateResult(readResponse.ResultCollection);
                }

            });


            IVariable variable = this._Device.GetOrCreateVariable("PrimaryProtocol");
            if (variable != null)
            {
                if (variable.Value != null)
                {
                    this._PrimaryProtocol = Convert.ToInt32(variable.Value);
                }
                variable.ValueChanged += new ValueChangedDelegate(OnValueChanged);
            }
        }


        private void OnValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                this._PrimaryProtocol = Convert.ToInt32(args.Value);
            }
        }

        /// <summary>
        /// A conversion failure is logged and the previous protocol value is kept.
        /// </summary>
        private void UpdateResult(ItemValueResultCollection itemValueResultCollection)
        {
            try
            {
                if (itemValueResultCollection.Contains("PrimaryProtocol"))
                {
                    var varresult = itemValueResultCollection["PrimaryProtocol"];
                    if (varresult != null && varresult.Value != null)
                    {
                        this._PrimaryProtocol = Convert.ToInt32(varresult.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception Captured in IsAdavancePhaseMeasurementEnabled" + ex?.ToString());
            }
        }
        /// <summary>
        /// Code 0 maps to "IsEtherNetIP", 1 to "IsModbusTCP", and 2 to "IsProfinet". For example, a
        /// stored 1 makes only "IsModbusTCP" true. Any other name or code gives false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            bool Result = false;
            switch (name)
            {
                case "IsEtherNetIP":
                    if (this._PrimaryProtocol == 0)
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }
                    break;
                case "IsModbusTCP":
                    if (this._PrimaryProtocol == 1)
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }
                    break;
                case "IsProfinet":
                    if (this._PrimaryProtocol == 2)
                    {
                        Result = true;
                    }
                    else
                    {
                        Result = false;
                    }
                    break;
                default:
                    Result = false;
                    break;
            }
            return Result;
        }
    }
}
