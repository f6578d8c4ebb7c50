namespace ActivationTool.ActivationService {
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="KeyClassAndVersions", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
    public partial class KeyClassAndVersions : object {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object[] ProductClassAndDescription { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object[] AvailableVersions { get; set; }
    }
}
