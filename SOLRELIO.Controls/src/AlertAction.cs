using System;
namespace SOLRELIO.Controls
{
    using SOLRELIO.Data;

    /// <summary>
    /// Represents an Alert Action
    /// </summary>
    public class AlertAction
    {
        #region Struct Constants
        /// <summary>
        /// Name is the key used by AlertActionCollection, so it must be set and unique before the
        /// action is added there.
        /// </summary>
        private string _name;
        private string _text;
        /// <summary>
        /// Code is only set by the three-argument constructor and has no property to read it back.
        /// </summary>
        private string _code;

        #endregion Struct Constants

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public AlertAction()
        {
        }

        /// <summary>
        /// Intializes a new instance of the <see cref="AlertAction"/> class.
        /// </summary>
        /// <param name="name">Name of the action</param>
        public AlertAction(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Intializes a new instance of the <see cref="AlertAction"/> class.
        /// </summary>
        /// <param name="name">Name of the action</param>
        /// <param name="text">Menu text of the action</param>
        /// <param name="code">Action code</param>
        public AlertAction(string name, string text, string code)
        {
            _name = name;
            _text = text;
            _code = code;

        }
        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Gets or sets the Name of the Action
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets the  text of the Action
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        #endregion

    }

    /// <summary>
    /// Write Alert Acknowledgement Value as True into PLC 
    /// </summary>
    public class PerformAlertActionAck
    {
        /// <summary>
        /// Alert, action and device are captured at construction and read later on a background
        /// thread.
        /// </summary>
        private Alert _alert = null;
        private AlertAction _alertAction = null;
        private SOLRELIO.Network.IDevice _device = null;


        public PerformAlertActionAck(SOLRELIO.Network.IDevice device, Alert alert, AlertAction alertAction)
        {
            _device = device;
            _alert = alert;
            _alertAction = alertAction;
        }

        /// <summary>
        /// Runs on its own thread, so exceptions are caught here and dropped, and the
        /// write result is ignored.
        /// </summary>
        private void Run()
        {
            try
            {
            string activeTag = _alert.DataItem.Name;
            // Only alerts whose data item name ends in "_Active" have an acknowledge tag; any
            // other name writes nothing.
            if (activeTag.EndsWith("_Active"))
            {
                // Builds the sibling tag, e.g. "Pump1_Active" becomes "Pump1" and then
                // "Pump1_Acknowledge". Replace removes every "_Active" in the name, not only the
                // suffix.
                string FDAtag = activeTag.Replace("_Active", "");

                FDAtag = FDAtag + "_Acknowledge";
                SOLRELIO.Common.FDAVariableDefinition acknowledgeDefinition =
                    _device.FDADeviceConfiguration.GetDataItemTag(FDAtag);
                // If the configuration has no such tag, the acknowledgement is silently skipped.
                if (acknowledgeDefinition != null)
                {
                    SOLRELIO.Data.ItemValue item = new SOLRELIO.Data.ItemValue(new ItemIdentifier(acknowledgeDefinition.Name));
                    item.Value = true;
                    // This collection is filled but not passed to the device; only the single item
                    // is written.
                    SOLRELIO.Data.ItemValueCollection writeItems = new SOLRELIO.Data.ItemValueCollection();
                    writeItems.Add(item);
                    SOLRELIO.Common.DiagnosticInfo di = null;
                    SOLRELIO.Data.ItemResult itemResult = null;
                    _device.Write(new SOLRELIO.Common.OperationContext(), item, out itemResult, out di);
                }
            }
            }
            catch (Exception)
            {
                // The acknowledgement is best effort; a failure must not end the process.
            }
        }

        /// <summary>
        /// Starts a new thread per call and returns at once, so the caller cannot tell whether the
        /// write happened.
        /// </summary>
        public void Execute()
        {
            var thread = new System.Threading.Thread(Run);

            thread.Start();
        }
    }
}
