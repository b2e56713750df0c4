/*
 * Wraps the bound data item's user value as a string IPText property that raises a
 * property-changed notification on every set, including the initial copy made in the constructor.
 */
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM1600RALTEVIO
{
    public class IPAddressViewmodel: DataControl
    {
        private string _IPText;

        public string IPText
        {
            get
            {
                return _IPText;
            }

            set
            {
                _IPText = value;
                 base.OnPropertyChanged("IPText");
            }
        }
        public IPAddressViewmodel()
		{
           IPText= base.DataItem.UserValue.ToString();
         }
    }
}
