namespace MotionStudio.FeedBack {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.6387")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://tempuri.org/")]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback AddErrorOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddPlayModelOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddMusicOperationCompleted;

        private System.Threading.SendOrPostCallback AddMusicListOperationCompleted;

        private System.Threading.SendOrPostCallback AddSystemInfoOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event AddErrorCompletedEventHandler AddErrorCompleted;
        
        /// <remarks/>
        public event AddPlayModelCompletedEventHandler AddPlayModelCompleted;
        
        /// <remarks/>
        public event AddMusicCompletedEventHandler AddMusicCompleted;

        /// <remarks/>
        public event AddMusicListCompletedEventHandler AddMusicListCompleted;

        /// <remarks/>
        public event AddSystemInfoCompletedEventHandler AddSystemInfoCompleted;
        
        /// <remarks/>
        public Service() {
            this.Url = MotionStudio.Properties.Settings.Default.OMP_FeedBack_Service;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddError", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddError(string clientId, string version, string message) {
            object[] results = this.Invoke("AddError", new object[] {
                        clientId,
                        version,
                        message});
        }
        
        /// <remarks/>
        public void AddErrorAsync(string clientId, string version, string message) {
            this.AddErrorAsync(clientId, version, message, null);
        }
        
        /// <remarks/>
        public void AddErrorAsync(string clientId, string version, string message, object userState) {
            if ((this.AddErrorOperationCompleted == null)) {
                this.AddErrorOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddErrorOperationCompleted);
            }
            this.InvokeAsync("AddError", new object[] {
                        clientId,
                        version,
                        message}, this.AddErrorOperationCompleted, userState);
        }
        
        private void OnAddErrorOperationCompleted(object arg) {
            if ((this.AddErrorCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddErrorCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddPlayModel", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddPlayModel(string clientId, string version, PlayInformation[] information) {
            object[] results = this.Invoke("AddPlayModel", new object[] {
                        clientId,
                        version,
                        information});
        }
        
        /// <remarks/>
        public void AddPlayModelAsync(string clientId, string version, PlayInformation[] information) {
            this.AddPlayModelAsync(clientId, version, information, null);
        }
        
        /// <remarks/>
        public void AddPlayModelAsync(string clientId, string version, PlayInformation[] information, object userState) {
            if ((this.AddPlayModelOperationCompleted == null)) {
                this.AddPlayModelOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddPlayModelOperationCompleted);
            }
            this.InvokeAsync("AddPlayModel", new object[] {
                        clientId,
                        version,
                        information}, this.AddPlayModelOperationCompleted, userState);
        }
        
        private void OnAddPlayModelOperationCompleted(object arg) {
            if ((this.AddPlayModelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddPlayModelCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddMusic", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddMusic(string clientId, string version, string title, string artist, int duration, string fileHash, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] musicAnalyedFile) {
            object[] results = this.Invoke("AddMusic", new object[] {
                        clientId,
                        version,
                        title,
                        artist,
                        duration,
                        fileHash,
                        musicAnalyedFile});
        }
        
        /// <remarks/>
        public void AddMusicAsync(string clientId, string version, string title, string artist, int duration, string fileHash, byte[] musicAnalyedFile) {
            this.AddMusicAsync(clientId, version, title, artist, duration, fileHash, musicAnalyedFile, null);
        }
        
        /// <remarks/>
        public void AddMusicAsync(string clientId, string version, string title, string artist, int duration, string fileHash, byte[] musicAnalyedFile, object userState) {
            if ((this.AddMusicOperationCompleted == null)) {
                this.AddMusicOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddMusicOperationCompleted);
            }
            this.InvokeAsync("AddMusic", new object[] {
                        clientId,
                        version,
                        title,
                        artist,
                        duration,
                        fileHash,
                        musicAnalyedFile}, this.AddMusicOperationCompleted, userState);
        }
        
        private void OnAddMusicOperationCompleted(object arg) {
            if ((this.AddMusicCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddMusicCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddMusicList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddMusicList(MusicInfo[] infos)
        {
            object[] results = this.Invoke("AddMusicList", new object[] {
                        infos});
        }

        /// <remarks/>
        public void AddMusicListAsync(MusicInfo[] infos)
        {
            this.AddMusicListAsync(infos, null);
        }

        /// <remarks/>
        public void AddMusicListAsync(MusicInfo[] infos, object userState)
        {
            if ((this.AddMusicListOperationCompleted == null))
            {
                this.AddMusicListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddMusicListOperationCompleted);
            }
            this.InvokeAsync("AddMusicList", new object[] {
                        infos}, this.AddMusicListOperationCompleted, userState);
        }

        private void OnAddMusicListOperationCompleted(object arg)
        {
            if ((this.AddMusicListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddMusicListCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }


        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddSystemInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddSystemInfo(SystemInfo sys) {
            object[] results = this.Invoke("AddSystemInfo", new object[] {
                        sys});
        }
        
        /// <remarks/>
        public void AddSystemInfoAsync(SystemInfo sys) {
            this.AddSystemInfoAsync(sys, null);
        }
        
        /// <remarks/>
        public void AddSystemInfoAsync(SystemInfo sys, object userState) {
            if ((this.AddSystemInfoOperationCompleted == null)) {
                this.AddSystemInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddSystemInfoOperationCompleted);
            }
            this.InvokeAsync("AddSystemInfo", new object[] {
                        sys}, this.AddSystemInfoOperationCompleted, userState);
        }
        
        private void OnAddSystemInfoOperationCompleted(object arg) {
            if ((this.AddSystemInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddSystemInfoCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
