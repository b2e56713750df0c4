/*
 * Drives one download as a single blocking call. Start checks that a DTM is set and the device is
 * online, then waits for the online features to be ready. It then walks the DTM's ordered groups
 * of variable names. For each group it reads the values held in the data set for the variables
 * whose IncludeIf matches the device, writes them through the online function and updates the
 * progress bar. At the end it tells the DTM whether every group succeeded. Dtm and InvokeID must
 * be set before Start, and every exit through Dispose clears the DTM reference again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// Copies the DTM's data set to the connected device, one parameter group (downloadSection) per
    /// write, with progress in the frame's status bar. A download is refused (the frame is told why)
    /// until an upload has been done, since the data set would not come from the device; it stops
    /// when cancelled or when the device goes offline. The protocol managers (HartDownloadManager,
    /// ...) and the product managers derive from it.
    /// </summary>
    public class DownloadManager : IDisposable
    {
        protected ILogger _Log;
        protected DeviceDTMBase _Dtm;
        protected string _InvokeId;
        protected string _SystemTag;
        /// <summary>
        /// Counts groups, not variables; it is the divisor for the progress percentage.
        /// </summary>
        protected int _NoOfItems;
        /// <summary>
        /// Keeps the token given to Start for derived managers; Start itself checks its own
        /// parameter.
        /// </summary>
        protected CancellationToken _CancelToken;

        public DownloadManager(ILogger logger)
        {
            _Log = logger;
        }

        public DeviceDTMBase Dtm
        {
            get { return _Dtm; }
            set { _Dtm = value; }
        }

        public string InvokeID
        {
            get { return _InvokeId; }
            set { _InvokeId = value; }
        }

        public string SystemTag
        {
            get { return _SystemTag; }
            set { _SystemTag = value; }
        }

        /// <summary>
        /// Runs the download and reports its end to the DTM (OnDownloadFinished), except when it is
        /// cancelled.
        /// </summary>
        public virtual void Start(CancellationToken cancelToken)
        {
            // Fails when no DTM has been assigned; no finish is reported then, since there is no
            // DTM to report it to.
            if (!Initialize(cancelToken))
            {
                _Log.Error("DownloadManager::Start: Failed to Initialize download operation. Download Failed");
                Dispose();
                return;
            }

            // CanDownload is virtual, so derived managers can add their own checks; a refusal is
            // reported as a failed download.
            if (!CanDownload())
            {
                _Dtm.OnDownloadFinished(_InvokeId, false);
                Dispose();
                return;
            }

            // Polls every 500 ms until the online function's features are ready or a cancel
            // arrives; nothing else ends this wait.
            while (!_Dtm.IsAllFeaturesInitialized(DeviceDTMBase.OnlineFunctionId) && !cancelToken.IsCancellationRequested)
            {
                Thread.Sleep(500);
            }

            // A cancel during the wait lands here when no upload has been done, and the method
            // returns with no finish report and no Dispose. If an upload was done, the cancel is
            // caught at the top of the first group instead.
            if (!_Dtm.IsUploadedPerformed)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                _Dtm.ReportErrorToFrame(GetLocalizedString("res_DownloadMsg"));
                _Dtm.OnDownloadFinished(_InvokeId, false);
                Dispose();
                return;
            }

            // Each inner list is one group, sent in a single Write; the outer order is the order
            // of the writes.
            List<List<string>> downloadItemsMap = GetDownloadItemsOrderMap();
            _NoOfItems = downloadItemsMap.Count;
            int countOfItems = 0;
            bool isFailed = false;
            InitializeStatusBar();

            foreach (List<string> group in downloadItemsMap)
            {
                // A cancel between groups stops without a finish report; groups already written
                // stay written.
                if (cancelToken.IsCancellationRequested)
                {
                    CloseStatusBar();
                    Dispose();
                    return;
                }
                // Going offline ends the loop as a failure, so the finish report below is false.
                if (_Dtm.ConnectionStatus != CommunicationStatus.Online)
                {
                    isFailed = true;
                    break;
                }

                StringBuilder description = new StringBuilder();
                description.AppendLine(GetLocalizedString("res_DownloadProgress"));
                ItemCollection items = new ItemCollection();
                foreach (string name in group)
                {
                    FDAVariableDefinition definition = _Dtm.GetVariableDefinition(name);
                    if (definition == null)
                    {
                        _Log.Error("DownloadManager::Start: no variable definition for " + name);
                        continue;
                    }
                    // A variable with no IncludeIf is always included; otherwise its condition
                    // must match the online function's feature set, so variables the device lacks
                    // are dropped from the group.
                    if (string.IsNullOrEmpty(definition.IncludeIf) || _Dtm.IsFeatureSetMatch(DeviceDTMBase.OnlineFunctionId, definition.IncludeIf))
                    {
                        description.AppendLine(GetLocalizedString(definition.Label));
                        items.Add(new Item(definition.Name));
                    }
                }
                // The percent is taken before the count goes up, so it shows groups already done:
                // with 4 groups the bar shows 0, 25, 50 and 75, and CloseStatusBar sets 100.
                DisplayStatusBar((short)(countOfItems * 100 / _NoOfItems), description.ToString());
                countOfItems++;
                // An empty group still advances the count, but nothing is sent for it.
                if (items.Count == 0)
                {
                    continue;
                }

                ItemValueResultCollection offlineValues;
                DiagnosticInfoCollection diagnosticInfo;
                // This read uses a default context and takes the values from the data set; those
                // values are then written to the device.
                if (!StatusCode.IsGood(_Dtm.Read(new DTMOperationContext(), items, out offlineValues, out diagnosticInfo)))
                {
                    _Log.Error("DownloadManager::Start: the data set holds no value for " + items);
                    isFailed = true;
                    // A failed read marks the download failed, but the later groups are still
                    // written.
                    continue;
                }

                ItemValueCollection values = new ItemValueCollection();
                foreach (ItemValueResult value in offlineValues)
                {
                    values.Add(new ItemValue(value.Name, value.Value));
                }

                ItemResultCollection results;
                DTMOperationContext context = new DTMOperationContext { Priority = 1, Function = DeviceDTMBase.OnlineFunctionId };
                // Only an error status fails a group, so a status that is not good but not an
                // error counts as success. Each item whose result is not good adds its label on a
                // new line to the message shown in the frame.
                if (StatusCode.IsError(_Dtm.Write(context, values, out results, out diagnosticInfo)))
                {
                    isFailed = true;
                    StringBuilder message = new StringBuilder(GetLocalizedString("res_DownloadWriteFailed"));
                    foreach (ItemResult result in results)
                    {
                        if (!StatusCode.IsGood(result.StatusCode))
                        {
                            message.AppendLine();
                            message.Append(GetLocalizedString(_Dtm.GetVariableDefinition(result.Name).Label));
                        }
                    }
                    _Dtm.ReportErrorToFrame(message.ToString());
                }
            }

            CloseStatusBar();
            // The result is true only when at least one group was processed and none failed, so an
            // empty order map reports failure.
            _Dtm.OnDownloadFinished(_InvokeId, countOfItems > 0 && !isFailed);
            Dispose();
        }

        protected bool Initialize(CancellationToken cancelToken)
        {
            _CancelToken = cancelToken;
            return _Dtm != null && cancelToken != null;
        }

        /// <summary>
        /// The device must be online and the DTM not being released.
        /// </summary>
        protected virtual bool CanDownload()
        {
            return _Dtm.ConnectionStatus == CommunicationStatus.Online && !_Dtm.IsPrepareToReleaseCalled;
        }

        protected List<List<string>> GetDownloadItemsOrderMap()
        {
            return _Dtm.GetDownloadItemsOrderMap();
        }

        protected void InitializeStatusBar()
        {
            _Dtm.ReportProgress(0, GetLocalizedString("res_DownloadProgress"), true);
        }

        protected void DisplayStatusBar(short percent, string description)
        {
            _Dtm.ReportProgress(percent, description, true);
        }

        protected void CloseStatusBar()
        {
            _Dtm.ReportProgress(100, string.Empty, false);
        }

        /// <summary>
        /// The text of a resource key (labels are keys) in the DTM's language.
        /// </summary>
        protected string GetLocalizedString(string key)
        {
            // With no key or no resource provider, the key itself comes back (an empty string for
            // null), so labels show as raw keys.
            if (string.IsNullOrEmpty(key) || _Dtm.SOLRELIOApp == null || _Dtm.SOLRELIOApp.ResourceProvider == null)
            {
                return key ?? string.Empty;
            }
            return _Dtm.SOLRELIOApp.ResourceProvider.GetString(key);
        }

        public void Dispose()
        {
            // Only the DTM reference is dropped; the logger and the ids stay set.
            _Dtm = null;
        }
    }
}
