namespace SOLRELIO.DTM
{
    /// <summary>
    /// A user interface control the DTM has open: its invoke id and the control, registered by the
    /// control through IGenericDeviceDTM.RegisterActiveX and kept in DeviceDTMBase.ActiveXControlMap.
    /// </summary>
    public class ActiveXInformation
    {
        public ActiveXInformation(string invokeId, object activeX)
        {
            InvokeId = invokeId;
            ActiveX = activeX;
        }

        public string InvokeId { get; private set; }

        public object ActiveX { get; private set; }
    }
}
