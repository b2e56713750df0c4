/*
 * Extends GenericDeviceDTM with the IDtm2, IDtmInformation2, IFdtCommunicationEvents2 and
 * single-device and single-instance data access interfaces. Each member forwards to the inherited
 * _DtmBase core, in the same pass-through style as the base class. Environment2 is the only member
 * that combines two core calls, and it makes the second call depend on the first.
 */
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;

using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM;

using System.Xml.Serialization;


namespace SOLRELIO.DTM
{
    public abstract class GenericDeviceDTM2 : GenericDeviceDTM, IGenericDeviceDTM2
    {

        /// <summary>
        /// The base constructor runs first, so InitializeLogger has already been called by the time
        /// this empty body runs.
        /// </summary>
        public GenericDeviceDTM2():base()
        {

        }

        //--------------------------------------------------------------------
        // Functions related to IDTM2.cs Implementation
        //--------------------------------------------------------------------
        bool IDtm2.Environment2(string systemTag, Jigfdt.Fdt100.IFdtContainer container, string frameInfo)
        {
            // Performs the same environment setup as IDtm.Environment before the frame information
            // is looked at.
            bool rtVal = _DtmBase.IDtm_Environment(systemTag, container);
            if (rtVal)
            {
                // Frame information is passed to the core only when the environment step returned
                // true; a false result skips it and is returned as is.
                rtVal = _DtmBase.IDtm_HandleFrameInfo(frameInfo);
            }

            return rtVal;
        }
        bool IDtm2.SetSystemGuiLabel(string systemGuiLabel)
        {
            // The GUI label is stored by the core; nothing here checks or changes the string.
            return _DtmBase.IDtm_SetSystemGuiLabel(systemGuiLabel);
        }

        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        // Functions related to IDTMInformation2.cs Implementation
        //--------------------------------------------------------------------
        string IDtmInformation2.GetDeviceIdentificationInformation(string request, string protocolId)
        {
            // Both the request and the protocol id are passed through to the core unchanged.
            return _DtmBase.IDtmInformation2_GetDeviceIdentificationInformation(request, protocolId);
        }
        //--------------------------------------------------------------------

        // Functions related to IFDTCommEvents
        //--------------------------------------------------------------------
        void IFdtCommunicationEvents2.OnConnectResponse2(string invokeId, string parentinformation, string response)
        {
            // The second connect-response variant adds parent information; both values go to the
            // core with the invokeId.
            _DtmBase.IFdtCommunicationEvents2_OnConnectResponse2(invokeId, parentinformation, response);
        }
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        // Functions related to IDTMSingleDeviceDataAccess
        //--------------------------------------------------------------------
        bool IDtmSingleDeviceDataAccess.CancelRequest(string invokeId)
        {
            // The invokeId identifies an earlier ItemListRequest, ReadRequest or WriteRequest made
            // with the same id.
            return _DtmBase.IDtmSingleDeviceDataAccess_CancelRequest(invokeId);
        }
        void IDtmSingleDeviceDataAccess.ItemListRequest(string invokeId)
        {
            _DtmBase.IDtmSingleDeviceDataAccess_ItemListRequest(invokeId);
        }
        void IDtmSingleDeviceDataAccess.ReadRequest(string invokeId, string itemSelectionList)
        {
            // The request carries no return value, so the core must report its answer later under
            // the same invokeId.
            _DtmBase.IDtmSingleDeviceDataAccess_ReadRequest(invokeId, itemSelectionList);

        }
        void IDtmSingleDeviceDataAccess.WriteRequest(string invokeId, string itemList)
        {
            _DtmBase.IDtmSingleDeviceDataAccess_WriteRequest(invokeId, itemList);
        }
        //--------------------------------------------------------------------

        //--------------------------------------------------------------------
        // Functions related to IDTMSingleInstanceDataAccess
        //--------------------------------------------------------------------
        string IDtmSingleInstanceDataAccess.GetItemList()
        {
            // The instance-level item list, read and write all return the core's XML string
            // directly.
            return _DtmBase.IDtmSingleInstanceDataAccess_GetItemList();
        }
        string IDtmSingleInstanceDataAccess.Read(string itemSelectionList)
        {
            return _DtmBase.IDtmSingleInstanceDataAccess_Read(itemSelectionList);
        }
        string IDtmSingleInstanceDataAccess.Write(string itemList)
        {
            return _DtmBase.IDtmSingleInstanceDataAccess_Write(itemList);
        }
        //--------------------------------------------------------------------

    }//end of class GenericDeviceDTM2

}//end of namespace SOLRELIO.DTM
