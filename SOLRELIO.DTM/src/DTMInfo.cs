namespace SOLRELIO.DTM
{
    /// <summary>
    /// Identity of a DTM as DeviceDTMBase reports it: its name (the device it stands for in the device
    /// registry), the id of its device type (the DTM class's GUID) and the ProgId of its user interface
    /// control.
    /// </summary>
    public class DTMInfo
    {
        public DTMInfo(string name, string dtmDevTypeID, string activeXProgID)
        {
            Name = name;
            DtmDevTypeID = dtmDevTypeID;
            ActiveXProgID = activeXProgID;
        }

        public string Name { get; set; }

        public string DtmDevTypeID { get; private set; }

        public string ActiveXProgID { get; private set; }
    }
}
