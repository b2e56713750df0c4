/*
 * Provides the 5700 download manager, which only stores the logger in _Log on top of the HART
 * download manager.
 */
using SOLRELIO.DTM;
using SOLRELIO.Util;
using System.Collections.Concurrent;
using Jigfdt.Fdt100;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Configuration;
using SOLRELIO.Network;
using SOLRELIO.HARTDTM;


namespace SOLRELIO.DTM5700
{
    public class DTM5700DownloadManager : HartDownloadManager
    {
        public DTM5700DownloadManager(ILogger logger) : base(logger)
        {
            _Log = logger;
        }
    }
}
