using System;
using System.Web.Services;
using System.Xml.Serialization;

namespace MotionStudio.FeedBack
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6408")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public class PlayInformation
    {

        private string modelNameField;

        private int playSpanField;

        private string categoryField;

        public string Category
        {
            get
            {
                return this.categoryField;
            }
            set
            {
                this.categoryField = value;
            }
        }

        public string ModelName
        {
            get
            {
                return this.modelNameField;
            }
            set
            {
                this.modelNameField = value;
            }
        }

        public int PlaySpan
        {
            get
            {
                return this.playSpanField;
            }
            set
            {
                this.playSpanField = value;
            }
        }
    }
}
