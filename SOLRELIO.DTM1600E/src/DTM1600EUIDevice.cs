/*
 * A UI device that installs an Ethernet/IP configuration change manager when constructed and
 * accepts every write without validation; DeviceDTM is only stored.
 */
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Client;
using SOLRELIO.Common;
using NLog;


namespace SOLRELIO.DTM1600E
{
    public class DTM1600EUIDevice : DTMUIDevice
    {
        public I1600DeviceDtm DeviceDTM { get; set; }

        public DTM1600EUIDevice(IDPIContainer container, IDataSource dataSource, Logger logger)
            : base(container, dataSource, logger)
        {
            IConfigChangeManager configMgr = new EthernetIPConfigChangeManager(this, 6, logger);
            this.InitializeConfigChangeManager(configMgr);
        }

        public override bool ValidateBeforeWrite()
        {
            return true;
        }
    }
}
