using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace DtmUI.Tests
{
    /// <summary>
    /// A DTM's UI application as the products write theirs (DTM5700UIApplication, ...): its device
    /// name, language, reads, writes and features come from its DTM object, and it builds the UI
    /// device with a DTMDataSource. Its package is the test package (the 5700's names a UI device of
    /// the 5700 product, which is not built yet).
    /// </summary>
    internal class TestUIApplication : DTMUIApplication
    {
        public const string PackageName = "DtmUI.TestPackage";

        private readonly GenericDeviceDTM _DtmBO;

        public TestUIApplication(GenericDeviceDTM dtmBO, ILogger logger)
            : base(logger, "invoke-1", new AssemblyPackageInformation(PackageName, "1.0.0.0", string.Empty, AppDomain.CurrentDomain.BaseDirectory))
        {
            _DtmBO = dtmBO;
            _DeviceTag = dtmBO != null ? dtmBO.GetDeviceDTMName() : "5700";
            if (dtmBO != null)
            {
                _LanguageID = dtmBO.GetLanguageID();
            }
        }

        public override bool BuildDevice()
        {
            NamedProperties properties = new NamedProperties();
            properties["CONNECTION_TYPE"] = "solrelio.dtm.hart";
            _DataSource = new DTMDataSource(this, _Logger) { ConnectionProperties = properties };
            return base.BuildDevice();
        }

        public override void RegisterActiveX(object activeXCtrol)
        {
            _DtmBO.RegisterActiveX(_InvokeID, activeXCtrol);
        }

        public override void UnRegisterActiveX()
        {
            if (_DtmBO != null)
            {
                _DtmBO.UnRegisterActiveX(_InvokeID);
            }
        }

        public override int ReadSync(string context, string itemsToRead, out string result, out string diagInfo)
        {
            return _DtmBO.ReadSync(context, itemsToRead, out result, out diagInfo);
        }

        public override int WriteSync(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            return _DtmBO.WriteSync(context, itemsToWrite, out results, out diagInfo);
        }

        public override bool IsFeatureEnabled(int mode, string name)
        {
            return _DtmBO.IsFeatureEnabled(mode, name);
        }

        public override bool IsPrivateDialogEnabled()
        {
            return _DtmBO.GetApplicationData("PrivateDialogEnabled").Equals("True");
        }
    }
}
