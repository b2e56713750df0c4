using System;
using System.Collections.Generic;
using SOLRELIO.Core;

namespace SOLRELIO.EthernetIP
{
    /// <summary>
    /// Parameters a command packs into its request, in configuration order.
    /// </summary>
    public class RequestParameterCollection : List<IParameter>
    {
        /// <summary>
        /// The first parameter that matches, as the Parameter it is, or null.
        /// </summary>
        public new Parameter Find(Predicate<IParameter> match)
        {
            return base.Find(match) as Parameter;
        }
    }
}
