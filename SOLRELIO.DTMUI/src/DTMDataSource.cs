/*
 * Read and Write turn the items and a DTMOperationContext into XML, hand both strings to the UI
 * application through the virtual ReadSync, ReadDispatcherSync or WriteSync, and turn the answer
 * and diagnostics XML back into collections. An empty answer leaves the out collections empty and
 * keeps the status the application returned. The application is reached only through the base
 * class's _SOLRELIOApplication, which Dispose clears; after that every call answers Bad.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The data source of a DTM's UI device: it reads and writes nothing itself but passes each
    /// request to the DTM as XML (the items and a DTMOperationContext naming the function the user
    /// interface was opened for), through the UI application, and reads the DTM's XML answer back:
    /// the online function reads and writes the device, any other the DTM's data set. A read asked on
    /// the user interface's thread goes through ReadDispatcherSync, and its answer is taken as good
    /// when every item came back good. An answer that can't be read is bad. The product
    /// data sources pass the three calls to their application; this class does the same when they
    /// don't.
    /// </summary>
    public class DTMDataSource : DataSource, IDataSource, IDisposable
    {
        public DTMDataSource(IDTMUIApplication application, ILogger logger)
            : base(application, logger)
        {
        }

        /// <summary>
        /// The NLog logger is wrapped, so both constructors reach the base with the same logger
        /// type.
        /// </summary>
        public DTMDataSource(IDTMUIApplication application, NLog.Logger logger)
            : this(application, new Logger(logger))
        {
        }

        protected IDTMUIApplication UIApplication
        {
            // Null when the application is no IDTMUIApplication or Dispose has cleared it; the
            // three *Sync methods then log and answer Bad.
            get { return _SOLRELIOApplication as IDTMUIApplication; }
        }

        #region Reading and writing through the DTM

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // The out collections are set before the argument check, so even the early Bad return
            // hands the caller empty collections rather than null.
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            if (context == null || itemsToRead == null)
            {
                _Log.Error("DTMDataSource::Read: no context or no items, Returning Bad StatusCode");
                return StatusCode.Bad;
            }

            string request = Serialize(typeof(ItemCollection), itemsToRead);
            string operationContext = Serialize(typeof(DTMOperationContext), GetDTMContext(context));
            string response;
            string diagInfo;
            // Dispatcher.FromThread only finds a dispatcher and does not create one, so this is
            // true only on a thread that already runs one, such as the WPF user interface thread.
            bool onDispatcher = System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread) != null;
            StatusCode status = onDispatcher
                ? ReadDispatcherSync(operationContext, request, out response, out diagInfo)
                : ReadSync(operationContext, request, out response, out diagInfo);

            // Deserialize gives null both for an empty answer and for one that can't be read; only
            // the second, a non-empty response, turns the status Bad.
            ItemValueResultCollection results = Deserialize(response, typeof(ItemValueResultCollection)) as ItemValueResultCollection;
            if (results != null)
            {
                values = results;
            }
            else if (!string.IsNullOrEmpty(response))
            {
                status = StatusCode.Bad;
            }
            // Diagnostics only fill the out collection; an unreadable diagnostics string does not
            // change the status.
            DiagnosticInfoCollection diagnostics = Deserialize(diagInfo, typeof(DiagnosticInfoCollection)) as DiagnosticInfoCollection;
            if (diagnostics != null)
            {
                diagnosticInfoCollection = diagnostics;
            }

            if (onDispatcher)
            {
                // On the dispatcher path the application's status is replaced. For example, 3
                // items asked and 3 good values give Good; 2 values, or one bad value, give Bad.
                // With no items asked, 0 == 0 and All over nothing is true, so the answer is Good.
                status = values.Count == itemsToRead.Count && values.All(value => StatusCode.IsGood(value.StatusCode)) ? StatusCode.Good : StatusCode.Bad;
            }
            return status;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
            out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            resultCollection = new ItemResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            if (context == null || itemsToWrite == null)
            {
                _Log.Error("DTMDataSource::Write: no context or no items, Returning Bad StatusCode");
                return StatusCode.Bad;
            }

            string request = Serialize(typeof(ItemValueCollection), itemsToWrite);
            string operationContext = Serialize(typeof(DTMOperationContext), GetDTMContext(context));
            string response;
            string diagInfo;
            // Writes take this one path whichever thread they come from; the dispatcher check is
            // made only for reads.
            StatusCode status = WriteSync(operationContext, request, out response, out diagInfo);

            ItemResultCollection results = Deserialize(response, typeof(ItemResultCollection)) as ItemResultCollection;
            if (results != null)
            {
                resultCollection = results;
            }
            else if (!string.IsNullOrEmpty(response))
            {
                status = StatusCode.Bad;
            }
            DiagnosticInfoCollection diagnostics = Deserialize(diagInfo, typeof(DiagnosticInfoCollection)) as DiagnosticInfoCollection;
            if (diagnostics != null)
            {
                diagnosticInfoCollection = diagnostics;
            }
            return status;
        }

        /// <summary>
        /// The context the DTM gets: the caller's, with the function of the user interface unless the
        /// caller named one (a DTMOperationContext).
        /// </summary>
        protected DTMOperationContext GetDTMContext(OperationContext context)
        {
            // A caller's DTMOperationContext goes to the DTM unchanged, Function included.
            DTMOperationContext dtmContext = context as DTMOperationContext;
            if (dtmContext != null)
            {
                return dtmContext;
            }
            // Without an application the function is 0; priority, session and retry counts are
            // copied from the caller's context.
            return new DTMOperationContext
            {
                Function = UIApplication != null ? UIApplication.FunctionID : 0,
                Priority = context.Priority,
                SessionID = context.SessionID,
                NumberOfRetry = context.NumberOfRetry,
                RetryAttempted = context.RetryAttempted
            };
        }

        protected virtual StatusCode ReadSync(string context, string request, out string response, out string diagInfo)
        {
            // Response and diagnostics start empty, so on the Bad return Read finds no answer to
            // parse and keeps Bad.
            response = string.Empty;
            diagInfo = string.Empty;
            if (UIApplication == null)
            {
                _Log.Error("DTMDataSource::ReadSync: no UI application");
                return StatusCode.Bad;
            }
            return UIApplication.ReadSync(context, request, out response, out diagInfo);
        }

        protected virtual StatusCode WriteSync(string context, string request, out string response, out string diagInfo)
        {
            // The same holds for writes: empty strings leave Write with empty result and
            // diagnostics collections.
            response = string.Empty;
            diagInfo = string.Empty;
            if (UIApplication == null)
            {
                _Log.Error("DTMDataSource::WriteSync: no UI application");
                return StatusCode.Bad;
            }
            return UIApplication.WriteSync(context, request, out response, out diagInfo);
        }

        protected virtual StatusCode ReadDispatcherSync(string context, string request, out string response, out string diagInfo)
        {
            // This is a separate entry point from ReadSync, so an override can answer reads made
            // on the UI thread another way.
            response = string.Empty;
            diagInfo = string.Empty;
            if (UIApplication == null)
            {
                _Log.Error("DTMDataSource::ReadDispatcherSync: no UI application");
                return StatusCode.Bad;
            }
            return UIApplication.ReadDispatcherSync(context, request, out response, out diagInfo);
        }

        #endregion

        #region XML

        /// <summary>
        /// The XML the DTM reads (GenericDeviceDTM.Deserialize); empty for nothing to send.
        /// </summary>
        protected string Serialize(Type type, object instance)
        {
            // A null object gives an empty string, the same value that means "no answer" when read
            // back.
            if (instance == null)
            {
                return string.Empty;
            }
            XmlSerializer serializer = new XmlSerializer(type);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = false;
            // Characters XML does not allow are written instead of throwing; Deserialize turns the
            // same check off, so such a string can make the round trip.
            settings.CheckCharacters = false;
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, instance);
                }
                // The string is taken after the XmlWriter's using block has ended, so its buffered
                // output has been flushed into the StringWriter.
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// The object of the DTM's XML answer; null for an empty or unreadable answer.
        /// </summary>
        protected object Deserialize(string serializedData, Type type)
        {
            // Null or empty input gives null without logging, which Read and Write treat as no
            // answer rather than a bad one.
            if (string.IsNullOrEmpty(serializedData))
            {
                return null;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            try
            {
                using (StringReader reader = new StringReader(serializedData))
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    // XmlSerializer reports malformed XML and a wrong root element as
                    // InvalidOperationException; other exceptions are not caught here.
                    return new XmlSerializer(type).Deserialize(xmlReader);
                }
            }
            catch (InvalidOperationException ex)
            {
                _Log.Exception("DTMDataSource::Deserialize: the DTM's answer is no " + type.Name, ex);
                return null;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the application before the base disposes makes UIApplication null, so
                // later calls answer Bad instead of reaching the application.
                _SOLRELIOApplication = null;
            }
            base.Dispose(disposing);
        }
    }
}
