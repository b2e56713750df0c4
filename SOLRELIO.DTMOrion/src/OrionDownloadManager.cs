/*
 * Downloads the DTM's held parameter values to the connected device in ordered batches. After base
 * initialization, the CanDownload check and a wait for feature initialization, Start refuses to
 * run unless an upload has been performed. It then walks each group of variable names, filters
 * them by their IncludeIf feature condition, reads their values from the DTM and writes them back
 * through an online-function context. Progress goes to the base status bar, and the outcome is
 * reported through OnDownloadFinished, except when base initialization fails or the run is
 * cancelled.
 */
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.HARTDTM;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace SOLRELIO.DTMOrion
{
    /// <summary>
    /// Dtm, InvokeID and SystemTag are assigned by the caller through an object initializer before
    /// Start is called, as OrionHARTDeviceDTMBase.StartDownload does.
    /// </summary>
    public class OrionDownloadManager : HartDownloadManager
    {
        public OrionDownloadManager(ILogger logger) : base(logger)
        {
            _Log = logger;
        }

        public override void Start(SOLRELIO.DTM.CancellationToken cancelToken)
        {
            _Log.EnterBlockMessage("Entering : DownloadManager::Start");

            try
            {
                // If base initialization fails, the manager disposes and returns without calling
                // OnDownloadFinished.
                if (!base.Initialize(cancelToken))
                {
                    _Log.Error("DownloadManager::Start: Failed to Initialize download operation. Download Failed");
                    base.Dispose();
                    return;
                }

                // A refused download is reported as finished unsuccessfully before disposing.
                if (CanDownload() == false)
                {
                    _Log.Error("DownloadManager::Start: canDownload is false, Download finished.");
                    _Dtm.OnDownloadFinished(_InvokeId, false);
                    base.Dispose();
                    return;
                }

                // Polls every 500 ms until the DTM reports features initialized for 1231, the same
                // argument later passed to IsFeatureSetMatch; the loop checks neither the cancel
                // token nor a time limit.
                while (!_Dtm.IsAllFeaturesInitialized(1231))
                {
                    Thread.Sleep(500);
                }

                // The flag is the one OrionHARTDeviceDTMBase sets in OnUploadFinished and persists
                // as IsUploadPerformed; without a completed upload the localized res_DownloadMsg
                // text is shown, the status bar closed and a failed result reported.
                if (_Dtm.IsUploadedPerformed == false)
                {
                    // A cancellation at this point returns without reporting any result.
                    if (cancelToken.IsCancellationRequested)
                        return;

                    String prmptString = _Dtm.SOLRELIOApp.ResourceProvider.GetString("res_DownloadMsg");
                    _Dtm.ReportErrorToFrame(prmptString);
                    base.CloseStatusBar();
                    _Dtm.OnDownloadFinished(_InvokeId, false);
                    return;
                }

                // Each inner list is one batch whose names are read together and written together;
                // the outer order is the download order.
                List<List<string>> downloadItemsMap = GetDownloadItemsOrderMap();
                // _NoOfItems counts batches, null ones included, and is the denominator of the
                // progress value.
                _NoOfItems = downloadItemsMap.Count;
                int countOfItems = 0;
                Int16 progressValue = 1;
                bool isFailed = false;
                bool cancel = false;

                _Log.Debug(string.Format("DownloadManager::Start: Number of items to download = {0}", _NoOfItems));

                base.InitializeStatusBar();

                foreach (List<string> itemNames in downloadItemsMap)
                {
                    if (itemNames == null)
                    {
                        _Log.Error("DownloadManager::Start: downloadItems Pointer is null, doesn't Contain any items to Download.");
                        continue;
                    }

                    // Cancellation and connection are checked before each batch, so a batch
                    // already being written finishes before the loop stops.
                    if (cancelToken.IsCancellationRequested)
                    {
                        cancel = true;
                        _Log.Debug("DownloadManager::Start: Download operation cancelled by the user.");
                        break;
                    }

                    // Losing the online connection marks the run failed and skips all remaining
                    // batches.
                    if (base.Dtm.ConnectionStatus != CommunicationStatus.Online)
                    {
                        isFailed = true;
                        _Log.Debug("DownloadManager::Start: Device disconnected. Download operation failed");
                        break;
                    }

                    if (itemNames != null)
                    {
                        StringBuilder descBuilder = new StringBuilder();
                        descBuilder.AppendLine("Downloading");

                        SOLRELIO.Data.ItemCollection downItems = new SOLRELIO.Data.ItemCollection();

                        foreach (var uploadItemName in itemNames)
                        {
                            if (String.IsNullOrEmpty(uploadItemName))
                            {
                                _Log.Error("DownloadManager::Start: uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL");
                                continue;
                            }

                            // Names without a variable definition are logged and skipped.
                            FDAVariableDefinition downloadItemDef = _Dtm.GetVariableDefinition(uploadItemName);
                            if (downloadItemDef == null)
                            {
                                _Log.Error("DownloadManager::Start: Failed to get VariableDefinition, downloadItemDef Pointer is NULL");
                                continue;
                            }

                            // A definition is downloaded when it has no IncludeIf condition or its
                            // condition matches feature set 1231; only then is its localized label
                            // added to the status text.
                            if (String.IsNullOrEmpty(downloadItemDef.IncludeIf) || _Dtm.IsFeatureSetMatch(1231, downloadItemDef.IncludeIf))
                            {
                                descBuilder.AppendLine(GetLocalizedString(downloadItemDef.Label));
                                downItems.Add(new Item(downloadItemDef.Name));
                            }
                        }

                        // Progress is computed before the batch runs from the batches already
                        // counted: with 4 batches the third shows 2/4*100 = 50, and the first
                        // always shows 0.
                        progressValue = (Int16)(((Single)countOfItems / _NoOfItems) * 100);
                        base.DisplayStatusBar(progressValue, descBuilder.ToString());

                        // A batch whose items were all filtered out still counts toward progress
                        // and the final count but is neither read nor written.
                        if (downItems.Count <= 0)
                        {
                            countOfItems++;
                            continue;
                        }

                        ItemValueResultCollection itemValues = null;
                        DiagnosticInfoCollection diagInfo = null;
                        
                        // Values are read with a default operation context, which the failure
                        // message calls an offline read, and then written with priority 1 and the
                        // online function id.
                        if (StatusCode.IsGood(_Dtm.Read(new DTMOperationContext(), downItems, out itemValues, out diagInfo)))
                        {
                            if (itemValues != null)
                            {
                                SOLRELIO.Data.ItemValueCollection downItemValues = new SOLRELIO.Data.ItemValueCollection();
                                
                                foreach (ItemValueResult itemValueRes in itemValues)
                                {
                                    if (itemValueRes != null)
                                    {
                                        // Only name and value are carried from each read result
                                        // into the write request.
                                        ItemValue itemValue = new ItemValue()
                                        {
                                            Name = itemValueRes.Name,
                                            Value = itemValueRes.Value
                                        };

                                        downItemValues.Add(itemValue);
                                    }
                                }

                                ItemResultCollection itemResults = null;
                                DTMOperationContext opContext = new DTMOperationContext()
                                {
                                    Priority = 1,
                                    Function = DeviceDTMBase.OnlineFunctionId,
                                };

                                // A write error marks the whole run failed, but the loop still
                                // goes on to the next batch.
                                if (StatusCode.IsError(_Dtm.Write(opContext, downItemValues, out itemResults, out diagInfo)))
                                {
                                    isFailed = true;
                                    // When the DTM is being released, the run ends at once and
                                    // reports finished with result true, skipping the frame error
                                    // message.
                                    if (_Dtm.IsPrepareToReleaseCalled)
                                    {
                                        base.CloseStatusBar();
                                        _Log.Debug(string.Format("DownloadManager::Start: Download operation completed. Number of items downloaded = {0}", countOfItems));
                                        _Dtm.OnDownloadFinished(_InvokeId, true);
                                        base.Dispose();
                                        return;
                                    }

                                    // Otherwise the frame is shown the localized labels of every
                                    // item in the failed batch.
                                    StringBuilder writeFailedMsg = new StringBuilder();
                                    writeFailedMsg.AppendLine("Write Item Failed for the below Items.");

                                    foreach (var downItemValue in downItemValues)
                                    {
                                        FDAVariableDefinition itemDef = _Dtm.GetVariableDefinition(downItemValue.Name);
                                        writeFailedMsg.AppendLine(GetLocalizedString(itemDef.Label));
                                    }

                                    _Dtm.ReportErrorToFrame(writeFailedMsg.ToString());
                                }
                            }
                        }
                        else
                        {
                            // A failed read is only logged; isFailed is not set, so the run can
                            // still report success.
                            StringBuilder errmsg = new StringBuilder("Read Offline failed for the below Items.");
                            foreach (Item item in downItems)
                            {
                                FDAVariableDefinition itemDef = _Dtm.GetVariableDefinition(item.Name);
                                errmsg.AppendLine(GetLocalizedString(itemDef.Label));
                            }
                            _Log.Error(string.Format("DownloadHandler::Start: {0}", errmsg.ToString()));
                        }
                        // countOfItems counts processed batches, not single items, whatever the
                        // read or write outcome.
                        countOfItems++;
                    }
                }

                base.CloseStatusBar();

                // A cancelled run closes the status bar and disposes but reports no result.
                if (cancel == false)
                {
                    bool result = true;

                    // The zero check comes first, so a disconnect before any batch is processed is
                    // reported as nothing to download.
                    if (countOfItems <= 0)
                    {
                        _Dtm.ReportErrorToFrame("No items to download, data exchange impossible!!!");
                        _Log.Error("DownloadHandler::Start: No items to download, data exchange impossible!!!");
                        result = false;
                    }
                    else if (isFailed == true)
                    {
                        _Log.Error("DownloadHandler::Start: download operation failed");
                        result = false;
                    }

                    _Dtm.OnDownloadFinished(_InvokeId, result);
                }
                base.Dispose();
            }
            finally
            {
                // The leave message is logged on every exit, including early returns and
                // exceptions, which propagate to the caller.
                _Log.LeaveBlockMessage("Leaving : DownloadManager::Start");
            }
        }
    }
}
