namespace Solnozo.Administrator.StatisticsService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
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
}
