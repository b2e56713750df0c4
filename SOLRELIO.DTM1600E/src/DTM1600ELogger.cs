/*
 * An NLog logger subtype that only stores the device DTM it is given.
 */
using NLog;

namespace SOLRELIO.DTM1600E
{
    public class DTM1600ELogger : Logger
    {
        private I1600DeviceDtm _DtmBO;

        public DTM1600ELogger(I1600DeviceDtm dtmBO)
        {
            _DtmBO = dtmBO;
        }
    }
}
