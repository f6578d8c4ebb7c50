namespace ActivationTool.ActivationService {
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
    public partial class ActivationFaultException : object {
    }
}
