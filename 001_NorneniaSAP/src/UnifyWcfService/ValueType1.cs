namespace Nornenia.SAP.UnifyWcfService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ValueType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ValueType1 : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RelativeDate = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileSize = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ResultType = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Decimal = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoPoint = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoArea = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StringFieldOnly = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecimalFieldOnly = 10,
    }
}
