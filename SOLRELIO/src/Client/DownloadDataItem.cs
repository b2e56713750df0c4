namespace SOLRELIO.Client
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DownloadDataItem : SOLRELIO.Core.SOLRELIOBase
    {

        private string nameField;




        /// <summary>
        /// XmlSerializer creates the item through this constructor when it loads one.
        /// </summary>
        public DownloadDataItem()
        {
        }

        public DownloadDataItem(SOLRELIO.Util.ILogger logger) : base(logger)
        {
            _Logger = logger;
        }



        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                if (((this.nameField == null)
                            || (this.nameField.Equals(value) != true)))
                {
                    this.nameField = value;
                    this.OnPropertyChanged("name");
                }
            }
        }
    }
}
