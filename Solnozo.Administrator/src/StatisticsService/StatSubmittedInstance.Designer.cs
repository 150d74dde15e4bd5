namespace Solnozo.Administrator.StatisticsService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2116.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://edocument.example/")]
    public class StatSubmittedInstance {
        
        private System.Guid instanceIDField;
        
        private System.DateTime submittedOnField;
        
        private bool isSavedField;
        
        private System.Nullable<System.DateTime> savedOnField;
        
        private System.DateTime createdOnField;
        
        private System.Guid submittedByConsumerIDField;
        
        private string referenceNumberField;

        private bool isCoreModelDeletedField;

        private System.Nullable<System.DateTime> coreModelDeletedOnField;

        private int abortedProcessCountField;

        private bool isNoProcessField;

        private string templateNameField;

        private string templateFormIDField;

        public bool IsProcessExecuted {
            get {
                return this.AbortedProcessCount == 0 && !this.IsNoProcess;
            }
        }
        
        public System.Guid InstanceID {
            get {
                return this.instanceIDField;
            }
            set {
                this.instanceIDField = value;
            }
        }
        
        public System.DateTime SubmittedOn {
            get {
                return this.submittedOnField;
            }
            set {
                this.submittedOnField = value;
            }
        }
        
        public bool IsSaved {
            get {
                return this.isSavedField;
            }
            set {
                this.isSavedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> SavedOn {
            get {
                return this.savedOnField;
            }
            set {
                this.savedOnField = value;
            }
        }
        
        public System.DateTime CreatedOn {
            get {
                return this.createdOnField;
            }
            set {
                this.createdOnField = value;
            }
        }
        
        public System.Guid SubmittedByConsumerID {
            get {
                return this.submittedByConsumerIDField;
            }
            set {
                this.submittedByConsumerIDField = value;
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

        public bool IsCoreModelDeleted {
            get {
                return this.isCoreModelDeletedField;
            }
            set {
                this.isCoreModelDeletedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> CoreModelDeletedOn {
            get {
                return this.coreModelDeletedOnField;
            }
            set {
                this.coreModelDeletedOnField = value;
            }
        }

        public int AbortedProcessCount {
            get {
                return this.abortedProcessCountField;
            }
            set {
                this.abortedProcessCountField = value;
            }
        }

        public bool IsNoProcess {
            get {
                return this.isNoProcessField;
            }
            set {
                this.isNoProcessField = value;
            }
        }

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
    }
}
