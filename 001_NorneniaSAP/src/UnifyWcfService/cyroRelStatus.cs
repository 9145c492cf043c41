namespace Nornenia.SAP.UnifyWcfService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="cyroRelStatus", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum cyroRelStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownError = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidArgument = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFound = 100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundFolder = 101,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundDocument = 102,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundFormatId = 103,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundHierarchySite = 104,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundName = 105,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundUser = 106,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFoundFormat = 107,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAllowed = 200,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAllowedHierarchySiteType = 201,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentIsProtected = 202,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NameIsEmptyOrNull = 300,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NameValueIsEmptyOrNull = 301,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NameValueListIsEmptyOrNull = 302,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Modify = 400,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifyFolder = 401,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifyDocument = 402,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidItemUri = 500,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ValuesCannotConverted = 501,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchResultLimitReached = 601,
    }
}
