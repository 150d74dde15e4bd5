namespace Solnozo.Administrator.StatisticsService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="StatisticsServiceSoap", Namespace="http://edocument.example/")]
    public partial class StatisticsService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edocument.example/GetStatInstanceCount", RequestNamespace="http://edocument.example/", ResponseNamespace="http://edocument.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetStatInstanceCountResponse GetStatInstanceCount(GetStatInstanceCountRequest request) {
            object[] results = this.Invoke("GetStatInstanceCount", new object[] {
                        request});
            return ((GetStatInstanceCountResponse)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://edocument.example/GetStatInstances", RequestNamespace="http://edocument.example/", ResponseNamespace="http://edocument.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetStatInstancesResponse GetStatInstances(GetStatInstancesRequest request) {
            object[] results = this.Invoke("GetStatInstances", new object[] {
                        request});
            return ((GetStatInstancesResponse)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void GetStatInstanceCountCompletedEventHandler(object sender, GetStatInstanceCountCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void GetStatInstancesCompletedEventHandler(object sender, GetStatInstancesCompletedEventArgs e);

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.no/")]
    [System.Flags()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    public enum InstanceProcessStatus {
        
        Executed = 1,
        
        AbortedOrMissing = 2,
        
        All = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetStatInstanceCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetStatInstanceCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetStatInstanceCountResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetStatInstanceCountResponse)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetStatInstancesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetStatInstancesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetStatInstancesResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetStatInstancesResponse)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class GetStatInstanceCountRequest {
        
        private Credentials credentialsField;
        
        private string requestIDField;
        
        private FilterCriteria filterCriteriaField;
        
        public Credentials Credentials {
            get {
                return this.credentialsField;
            }
            set {
                this.credentialsField = value;
            }
        }
        
        public string RequestID {
            get {
                return this.requestIDField;
            }
            set {
                this.requestIDField = value;
            }
        }
        
        public FilterCriteria FilterCriteria {
            get {
                return this.filterCriteriaField;
            }
            set {
                this.filterCriteriaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class GetStatInstancesRequest {
        
        private Credentials credentialsField;
        
        private string requestIDField;
        
        private FilterCriteria filterCriteriaField;
        
        public Credentials Credentials {
            get {
                return this.credentialsField;
            }
            set {
                this.credentialsField = value;
            }
        }
        
        public string RequestID {
            get {
                return this.requestIDField;
            }
            set {
                this.requestIDField = value;
            }
        }
        
        public FilterCriteria FilterCriteria {
            get {
                return this.filterCriteriaField;
            }
            set {
                this.filterCriteriaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class Credentials {
        
        private string usernameField;
        
        private string passwordField;
        
        public string Username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
        
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class FilterCriteria {
        
        private System.Nullable<System.DateTime> startDateField;
        
        private System.Nullable<System.DateTime> endDateField;
        
        private System.Guid[] templateIDField;
        
        private string referenceNumberField;
        
        private InstanceProcessStatus instanceProcessStatusField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> EndDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        public System.Guid[] TemplateID {
            get {
                return this.templateIDField;
            }
            set {
                this.templateIDField = value;
            }
        }
        
        public string ReferenceNumber {
            get {
                return this.referenceNumberField;
            }
            set {
                this.referenceNumberField = value;
            }
        }
        
        public InstanceProcessStatus InstanceProcessStatus {
            get {
                return this.instanceProcessStatusField;
            }
            set {
                this.instanceProcessStatusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class GetStatInstanceCountResponse {
        
        private bool isSuccessField;
        
        private string messageField;
        
        private StatInstanceCount[] submittedCountPerTemplateField;
        
        public bool IsSuccess {
            get {
                return this.isSuccessField;
            }
            set {
                this.isSuccessField = value;
            }
        }
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public StatInstanceCount[] SubmittedCountPerTemplate {
            get {
                return this.submittedCountPerTemplateField;
            }
            set {
                this.submittedCountPerTemplateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class GetStatInstancesResponse {
        
        private bool isSuccessField;
        
        private string messageField;
        
        private StatSubmittedInstance[] submittedInstanceField;
        
        public bool IsSuccess {
            get {
                return this.isSuccessField;
            }
            set {
                this.isSuccessField = value;
            }
        }
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public StatSubmittedInstance[] SubmittedInstance {
            get {
                return this.submittedInstanceField;
            }
            set {
                this.submittedInstanceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public partial class StatInstanceCount {
        
        private string templateNameField;
        
        private string templateFormIDField;
        
        private int submittedCountField;
        
        private int abortedCountField;
        
        private int executedCountField;
        
        public string TemplateName {
            get {
                return this.templateNameField;
            }
            set {
                this.templateNameField = value;
            }
        }
        
        public string TemplateFormID {
            get {
                return this.templateFormIDField;
            }
            set {
                this.templateFormIDField = value;
            }
        }
        
        public int SubmittedCount {
            get {
                return this.submittedCountField;
            }
            set {
                this.submittedCountField = value;
            }
        }
        
        public int AbortedCount {
            get {
                return this.abortedCountField;
            }
            set {
                this.abortedCountField = value;
            }
        }
        
        public int ExecutedCount {
            get {
                return this.executedCountField;
            }
            set {
                this.executedCountField = value;
            }
        }
    }
}
