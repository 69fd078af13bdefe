namespace MotionStudio.FeedBack {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class SystemInfo {
        
        private string clientIdField;
        
        private string versionField;
        
        private string cpuField;
        
        private string gpu1Field;
        
        private string gpu2Field;
        
        private int memoryField;
        
        private string osField;
        
        private string othersField;

        private string languageField;
        
        /// <remarks/>
        public string clientId {
            get {
                return this.clientIdField;
            }
            set {
                this.clientIdField = value;
            }
        }

        /// <remarks/>
        public string cpu {
            get {
                return this.cpuField;
            }
            set {
                this.cpuField = value;
            }
        }
        
        /// <remarks/>
        public string gpu1 {
            get {
                return this.gpu1Field;
            }
            set {
                this.gpu1Field = value;
            }
        }
        
        /// <remarks/>
        public string gpu2 {
            get {
                return this.gpu2Field;
            }
            set {
                this.gpu2Field = value;
            }
        }

        /// <remarks/>
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }

        /// <remarks/>
        public int memory {
            get {
                return this.memoryField;
            }
            set {
                this.memoryField = value;
            }
        }
        
        /// <remarks/>
        public string os {
            get {
                return this.osField;
            }
            set {
                this.osField = value;
            }
        }
        
        /// <remarks/>
        public string others {
            get {
                return this.othersField;
            }
            set {
                this.othersField = value;
            }
        }
        
        /// <remarks/>
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
}
