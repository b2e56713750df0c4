/*
 * Feature check that reports whether the LPO and RPO meter factors on the device both differ from
 * 1. InitializeFeature starts an asynchronous read of both factors. When the response arrives, it
 * caches them, marks the feature initialized and subscribes to later changes of the LPO factor.
 * IsFeatureEnabled does not use that cache: it rereads both factors synchronously on every call
 * and overwrites the cached fields.
 */
using SOLRELIO.Data;

namespace SOLRELIO.DTM1600RALTEVIO {
	class IsFRPSet : SOLRELIO.Feature.FeatureBase, SOLRELIO.Feature.IFeature {

		public IsFRPSet(string value, SOLRELIO.Network.IDevice device, NLog.Logger logger) : base(value, device, logger) {

		}

		protected NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Cached factors start at 0 and are overwritten by the read callback, by the change
		/// handler (LPO only) and by every IsFeatureEnabled call.
		/// </summary>
		private float _rpoMeterFactor = 0.0f;
		private float _lpoMeterFactor = 0.0f;

		#region NetworkInitialization

		public override void InitializeFeature() {
			if (_Device == null) {
				_Log.Error("IsFRPSet :: InitializeFeature : Device is null.");
				return;
			}

			SOLRELIO.Data.ItemCollection items = new SOLRELIO.Data.ItemCollection();
			items.Add(new SOLRELIO.Data.Item("SMVLPOMeterFactor"));
			items.Add(new SOLRELIO.Data.Item("SMVRPOMeterFactor"));
			_Device.ReadAsync(new SOLRELIO.Common.OperationContext() { Priority = 0 }, items,
				new SOLRELIO.Client.DeviceReadCallback(
				delegate(SOLRELIO.Client.ReadResponse readResponse) {
					// Set before any value is checked, so the feature counts as initialized even
					// when the response or its values are null.
					_IsInitialized = true;

					if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["SMVLPOMeterFactor"].Value != null) {
						_lpoMeterFactor = System.Convert.ToSingle(readResponse.ResultCollection["SMVLPOMeterFactor"].Value);
					}

					if (readResponse != null && readResponse.ResultCollection != null && readResponse.ResultCollection["SMVRPOMeterFactor"].Value != null) {
						_rpoMeterFactor = System.Convert.ToSingle(readResponse.ResultCollection["SMVRPOMeterFactor"].Value);
					}

					// The variable's current value replaces the LPO factor just read, and its
					// ValueChanged event keeps the cached LPO factor updated afterwards.
					SOLRELIO.Data.IVariable variableLPO = _Device.GetOrCreateVariable("SMVLPOMeterFactor");
					if (variableLPO != null) {
						if (variableLPO.Value != null) {
							_lpoMeterFactor = System.Convert.ToSingle(variableLPO.Value);

						}
						variableLPO.ValueChanged += OnValueChanged;
					}
				}
				));

		}

		void OnValueChanged(object sender, SOLRELIO.Data.ValueChangedEventArgs args) {
			if (args != null && args.Value != null) {
				_lpoMeterFactor = System.Convert.ToSingle(args.Value);
			}
		}
		#endregion

		#region IsEnabled

		public bool IsFeatureEnabled(string name) {
			bool response = false;

			if (_Device == null) {
				_Log.Error("IsFRPSet :: IsFeatureEnabled : Device is null.");
				return response;
			}

			_lpoMeterFactor = _Device.ReadValue<float>("SMVLPOMeterFactor");
			_rpoMeterFactor = _Device.ReadValue<float>("SMVRPOMeterFactor");

			// Both must differ from 1: LPO 1.0 with RPO 2.5 gives false, while LPO 0.5 with RPO
			// 2.5 gives true.
			if (_lpoMeterFactor != 1 && _rpoMeterFactor != 1) {
				response = true;
			}

			return response;
		}
		#endregion

		#region IFeature
		/// <summary>
		/// Explicit IFeature members that forward the initialized flag and the change event to the
		/// base class.
		/// </summary>
		bool SOLRELIO.Feature.IFeature.IsInitialized {
			get { return base.IsInitialized; }
			set { base.IsInitialized = value; }
		}

		event SOLRELIO.Feature.FeatureChangedDelegate SOLRELIO.Feature.IFeature.FeatureChanged {
			add { base.FeatureChanged += value; }
			remove { base.FeatureChanged -= value; }
		}
		#endregion
	}
}
