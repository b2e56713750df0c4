/*
 * A List of DeviceIdentity objects under its own type name, adding no behavior.
 */
using System.Collections.Generic;

namespace SOLRELIO.Common
{
    public class DeviceIdentifierList : List<DeviceIdentity>
    {
        public DeviceIdentifierList()
            : base()
        {

        }
    }
}
