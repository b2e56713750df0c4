/*
 * Runs a download of offline values to the connected device, group by group, inside one
 * synchronous Start call. Start first checks initialization and CanDownload, waits until the DTM's
 * features are ready, and stops unless an upload has been performed. It then walks the ordered
 * groups from GetDownloadItemsOrderMap. For each group it resolves variable definitions, skips the
 * whole group if an IncludeIf feature condition fails, and reads the group's values from the DTM.
 * It then writes those values back with a high-priority PrepareForDownload context. Progress is
 * shown in a status bar, and except on cancellation the result goes back to the DTM through
 * OnDownloadFinished.
 */
using SOLRELIO.DTM;
using SOLRELIO.CIPDTM;
using System.Text;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using NLog;
using System.Collections.Generic;

namespace SOLRELIO.DTM1600
{
      public class DTMDownloadManager : CIPDownloadManager
      {
            public DTMDownloadManager(Logger logger) : base(logger)
            {
                  // Stores the supplied logger in _Log, which Start uses for all of its messages.
                  _Log = logger;
            }

            public override void Start(CancellationToken cancelToken)
            {
                  _Log.Warn("Entering : DownloadManager::Start");
                  try
                  {
                        // When initialization fails no OnDownloadFinished call is made here; the
                        // manager is only disposed.
                        if (!Initialize(cancelToken))
                        {
                              _Log.Error("DownloadManager::Start: Failed to Initialize download operation. Download Failed");
                              Dispose();
                              return;
                        }
                        // A refused download is reported to the DTM as failed before the manager
                        // is disposed.
                        if(CanDownload() == false)
                        {
                              _Log.Error("DownloadManager::Start: canDownload is false, Download finished.");
                              _Dtm.OnDownloadFinished(_InvokeId, false);
                              Dispose();
                              return;
                        }

                        // Polls every 500 ms with no limit and no cancellation check, so Start
                        // stays here until all features needed for PrepareForDownload report as
                        // initialized.
                        while (_Dtm.IsAllFeaturesInitialized(SpendingControl.PrepareForDownload) != true)
                        {
                              System.Threading.Thread.Sleep(500);
                        }

                        // A download is allowed only after a successful upload, as recorded by the
                        // DTM's upload flag. Otherwise a localized message goes to the frame and
                        // the download finishes as failed; if cancellation was already requested,
                        // Start returns without reporting.
                        if (_Dtm.IsUploadedPerformed == false)
                        {
                              if (cancelToken.IsCancellationRequested)
                              {
                                    return;
                              }
                              string errMsg =_Dtm.SOLRELIOApp.ResourceProvider.GetString("res_DownloadMsg");
                              _Dtm.ReportErrorToFrame(errMsg);
                              this.CloseStatusBar();
                              _Dtm.OnDownloadFinished(_InvokeId, false);
                              return;
                        }

                        var downloadItemsMap = GetDownloadItemsOrderMap();
                        // _NoOfItems counts groups, not single variables, so progress advances
                        // once per group.
                        _NoOfItems = downloadItemsMap.Count;
                        int itemCount = 0;
                        short percentCompleted = 1;
                        bool writeFailed = false;
                        bool cancelled = false;
                        _Log.Debug(string.Format("DownloadManager::Start: Number of items to download = {0}", _NoOfItems));

                        //Initialize Status bar
                        InitializeStatusBar();

                        // Groups are processed in the order the map yields them, which is the
                        // order in which they reach the device.
                        foreach (List<string> downloadItems in downloadItemsMap)
                        {
                              if (downloadItems == null)
                              {
                                    _Log.Error("DownloadManager::Start: downloadItems Pointer is null, doesn't Contain any items to Download.");
                                    continue;
                              }
                              if (cancelToken.IsCancellationRequested)
                              {
                                    cancelled = true;
                                    _Log.Debug("DownloadManager::Start: Download operation cancelled by the user.");
                                    break;
                              }
                              // Losing the online connection ends the loop and marks the download
                              // as failed; the remaining groups are not attempted.
                              if (this.Dtm.ConnectionStatus != CommunicationStatus.Online)
                              {
                                    writeFailed = true;
                                    _Log.Debug("DownloadManager::Start: Device disconnected. Download operation failed");
                                    break;
                              }

                              #region ItemsDownloading

                              if (downloadItems != null)
                              {
                                    StringBuilder ItemNames = new StringBuilder();
                                    ItemNames.AppendLine("Downloading");
                                    // initialize an Item collection that will be used for reading items offline.
                                    ItemCollection offlineDownloadItems = new ItemCollection();

                                    //Get and Append item labels for displaying in the status bar
                                    bool offlineItemSetMatch = true;

                                    // Empty names and names without a variable definition are
                                    // skipped one at a time, while a failed IncludeIf check stops
                                    // collecting and causes the whole group to be skipped.
                                    foreach (var downloadItem in downloadItems)
                                    {

                                          if (string.IsNullOrEmpty(downloadItem))
                                          {
                                                _Log.Error("DownloadManager::Start: uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL");
                                                continue;
                                          }
                                          //Get the Variable Definition
                                          FDAVariableDefinition downloadItemDef = _Dtm.GetVariableDefinition(downloadItem);
                                          if (downloadItemDef == null)
                                          {
                                                _Log.Error("DownloadManager::Start: Failed to get VariableDefinition, downloadItemDef Pointer is NULL");
                                                continue;
                                          }

                                          if (!string.IsNullOrEmpty(downloadItemDef.IncludeIf))
                                          {
                                                // offlineItemSetMatch only changes when an item has
                                                // an IncludeIf condition; a group with no conditions
                                                // keeps the initial true.
                                                offlineItemSetMatch = _Dtm.IsFeatureSetMatch(SpendingControl.PrepareForDownload, downloadItemDef.IncludeIf);
                                                if (!offlineItemSetMatch)
                                                      break;
                                          }

                                          ItemNames.AppendLine(GetLocalizedString(downloadItemDef.Label));
                                          offlineDownloadItems.Add(new Item(downloadItemDef.Name));
                                    }

                                    /* Update status bar progress */
                                    percentCompleted = (short)(((float)itemCount / (float)_NoOfItems) * 100);
                                    // The percentage is computed before the group is processed:
                                    // with 4 groups, the third group (itemCount 2) shows (2/4)*100
                                    // = 50, so the loop never shows 100.
                                    DisplayStatusBar(percentCompleted, ItemNames.ToString());


                                    if (offlineItemSetMatch == false)
                                    {
                                          // Skipped groups still count toward itemCount, so
                                          // progress and the final empty check treat them as
                                          // handled.
                                          itemCount = itemCount + 1;
                                          // Skip to the Next item, Item doesn't match FeatureSet
                                          continue;
                                    }

                                    // check for any items left to read
                                    if (offlineDownloadItems.Count <= 0)
                                    {
                                          // A group whose items were all skipped is also counted,
                                          // without any device access.
                                          itemCount = itemCount + 1;
                                          continue;
                                    }

                                    // read the offline data from the device
                                    ItemValueResultCollection offlineItemValues = null;
                                    DiagnosticInfoCollection diags = null;
                                    // The read uses a default operation context; only a good
                                    // status leads to a write, and each non-null result is copied
                                    // into the write request as a name and value pair.
                                    if (StatusCode.IsGood(this._Dtm.Read(new DTMOperationContext(), offlineDownloadItems, out offlineItemValues, out diags)))
                                    {
                                          //Convert the read result ItemValueResultCollection to ItemValueCollection
                                          ItemValueCollection valuesToWrite = new ItemValueCollection();
                                          ItemResultCollection writeResults = null;

                                          foreach (ItemValueResult item in offlineItemValues)
                                          {
                                                if (item != null)
                                                {
                                                      ItemValue itemValue = new ItemValue
                                                      {
                                                            Name = item.Name,
                                                            Value = item.Value
                                                      };
                                                      valuesToWrite.Add(itemValue);
                                                }
                                          }

                                          //Writeoffline data
                                          DTMOperationContext operationContext = new DTMOperationContext { Priority = OperationContextPriority.High, Function = SpendingControl.PrepareForDownload };
                                          // On a write error writeFailed is set, but the loop
                                          // still goes on to the next group unless the DTM is
                                          // being released.
                                          if (StatusCode.IsError(this._Dtm.Write(operationContext, valuesToWrite, out writeResults, out diags)))
                                          {
                                                //Skip the remaining items
                                                writeFailed = true;

                                                // When the DTM is being released, the download is
                                                // closed at once and reported as successful, which
                                                // ends Start without the final result checks.
                                                if (_Dtm.IsPrepareToReleaseCalled)
                                                {
                                                      CloseStatusBar();
                                                      _Log.Debug(string.Format("DownloadManager::Start: Download operation completed. Number of items downloaded = {0}", itemCount));
                                                      _Dtm.OnDownloadFinished(_InvokeId, true);
                                                      Dispose();
                                                      return;
                                                }

                                                //Write Offline Failed for the Item.
                                                StringBuilder failedWriteItem = new StringBuilder();
                                                failedWriteItem.AppendLine("Write Item Failed for the below Items.");
                                                // Builds the frame message from each written value's
                                                // label, looking its definition up again by name.
                                                foreach (ItemValue item in valuesToWrite)
                                                {
                                                      FDAVariableDefinition itemDev = _Dtm.GetVariableDefinition(item.Name);
                                                      failedWriteItem.AppendLine(GetLocalizedString(itemDev.Label));
                                                }

                                                _Dtm.ReportErrorToFrame(failedWriteItem.ToString());
                                          }
                                    }
                                    else // the Read Offline failed
                                    {
                                          // A read failure is logged and marks the download as
                                          // failed; the group is still counted.
                                          StringBuilder errorMsg = new StringBuilder("Read Offline failed for the below Items.");
                                          foreach (Item item in offlineDownloadItems)
                                          {
                                                FDAVariableDefinition vaDef = _Dtm.GetVariableDefinition(item.Name);
                                                errorMsg.AppendLine(GetLocalizedString(vaDef.Label));
                                          }
                                          _Log.Error(string.Format("DownloadHandler::Start: {0}", errorMsg.ToString()));
                                          // The read failure is only logged, not sent to the
                                          // frame, but it makes the final result false.
                                          writeFailed = true;
                                    }

                                    // Successfully Completed the current Sub trans.
                                    itemCount = itemCount + 1;

                              }

                              #endregion
                        }

                        CloseStatusBar();

                        // A cancelled download closes the status bar and disposes the manager, but
                        // it makes no OnDownloadFinished call.
                        if (!cancelled)
                        {
                              bool downloadResult = true;
                              // itemCount stays zero when no non-null group was processed, for
                              // example with an empty map or a lost connection at the first group.
                              // That case takes precedence over writeFailed, so it is reported to
                              // the frame as having no items.
                              if (itemCount <= 0)
                              {
                                    _Dtm.ReportErrorToFrame("No items to download, data exchange impossible!!!");
                                    _Log.Error("DownloadHandler::Start: No items to download, data exchange impossible!!!");
                                    downloadResult = false;
                              }
                              else if (writeFailed)
                              {
                                    _Log.Error("DownloadHandler::Start: download operation failed");
                                    downloadResult = false;
                              }
                              // Success is reported only when at least one group was counted and
                              // no read or write failed.
                              _Dtm.OnDownloadFinished(_InvokeId, downloadResult);
                        }

                        Dispose();
                  }
                  finally
                  {
                        // The leave message is logged on every exit, including the early returns
                        // above.
                        _Log.Warn("Leaving : DownloadManager::Start");
                  }
            }


      }
}
