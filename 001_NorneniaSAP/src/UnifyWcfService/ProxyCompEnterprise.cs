#pragma warning disable 1591

namespace Nornenia.SAP.UnifyWcfService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ItemAllowedRights", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.FlagsAttribute()]
    internal enum ItemAllowedRights : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoAccess = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderRead = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderCreate = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderModify = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderDelete = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderShare = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderChangePermissions = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderEditReminder = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderStartWorkflow = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderChangeFormat = 256,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderCreateExternalUser = 512,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentRead = 32768,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentCreate = 65536,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentModify = 131072,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentDelete = 262144,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentShare = 524288,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentChangePermissions = 1048576,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentEditReminder = 2097152,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentStartWorkflow = 4194304,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentSendByEmail = 8388608,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ItemStatuses", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.FlagsAttribute()]
    internal enum ItemStatuses : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Nothing = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Reminder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Share = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Relation = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PDF = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WFReport = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Note = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Link = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MailHasAttachment = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MailReplied = 256,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MailForwarded = 512,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Locked = 1024,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Template = 2048,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Subscribed = 4096,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CloudSync = 8192,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CopyDocumentMask = -15488,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MoveDocumentMask = -6156,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LayoutType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum LayoutType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Format = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FormatUser = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemURI = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MailField", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum MailField : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ReceivedDate = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SentDate = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        From = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Subject = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        To = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CC = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BCC = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AttachmentCount = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedDate = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileSize = 11,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MailVisibility", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.FlagsAttribute()]
    internal enum MailVisibility : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchResult = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentGrid = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 80,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MyUserResourceItem", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum MyUserResourceItem : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Recent = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Favorite = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Task = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Subscription = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Reminder = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lock = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Share = 7,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MyUserResourceType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum MyUserResourceType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Document = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Search = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Task = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NVType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.CommonItemURI")]
    internal enum NVType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Decimal = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Long = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Int = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Double = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BinaryBase64 = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PurgeItemStatus", Namespace="http://schemas.datacontract.org/2004/07/cyroRel.Common.Purge")]
    internal enum PurgeItemStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFound = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RecursiveOK = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GenericError = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RetentionError = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemModifiedError = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemHasChilds = 13,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PurgeStatus", Namespace="http://schemas.datacontract.org/2004/07/cyroRel.Common.Purge")]
    internal enum PurgeStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        New = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfirmationPending = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfirmationOk = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Running = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Paused = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RequestCancel = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Done = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DoneWithError = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Cancelled = 12,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RelativeDate", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum RelativeDate : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Today = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yesterday = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisWeek = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastWeek = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisMonth = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastMonth = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisYear = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastYear = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RelativeDate", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum RelativeDate1 : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Today = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yesterday = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisWeek = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastWeek = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisMonth = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastMonth = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThisYear = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastYear = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReminderPriority", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ReminderPriority : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Normal = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchAttributeDisplayType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchAttributeDisplayType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Display = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hidden = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Invalid = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchAttributeOperator", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchAttributeOperator : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        From = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        To = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equals = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndsWith = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchAttributeType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchAttributeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Category = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileSize = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedDate = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreationDate = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Type = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Form = 6,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchFormFieldDisplayTypeEnum", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchFormFieldDisplayTypeEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contextor = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        From = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        To = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromTo = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromToWithTime = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromWithTime = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ToWithTime = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equals = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EqualsWithTime = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RelativeDate = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromRelativeTo = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromRelativeToWithTime = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromToRelative = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromWithTimeToRelative = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromRelative = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ToRelative = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndsWith = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoRadius = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoArea = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoRadiusIntersect = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoRadiusWithin = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoAreaIntersect = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoAreaWithin = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoAreaPoint = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContextorContains = 27,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchFormFieldNodeType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchFormFieldNodeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllNodes = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LeafNode = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CustomNode = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Auto = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchFormFieldTypeEnum", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum SearchFormFieldTypeEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Decimal = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mixed = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoPoint = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoArea = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StringFieldOnly = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecimalFieldOnly = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchNodeType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum SearchNodeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllNodes = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LeafNode = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CustomNode = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchOccurance", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum SearchOccurance : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Must = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Should = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MustNot = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Filter = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchOperator", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum SearchOperator : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equal = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Like = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Greater = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterOrEqual = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Less = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessOrEqual = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        In = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Between = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoWithin = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoIntersect = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchAsYouTypeStartsWith = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchAsYouTypeContains = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Empty = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LikeKeyword = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GroupBegin = 100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GroupEnd = 101,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Script = 20,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchResultFieldType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum SearchResultFieldType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Document = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FolderAndDocument = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchScope", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum SearchScope : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllSites = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllFolders = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CurrentFolder = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SettingsLevel", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.FlagsAttribute()]
    internal enum SettingsLevel : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Admin = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tenant = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Site = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Format = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        User = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserSite = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserFormat = 128,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserFolder = 256,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TypeEnum", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum TypeEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTime = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Decimal = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoPoint = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoArea = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeoRaster = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StringFieldOnly = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecimalFieldOnly = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ValueType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum ValueType : int {
        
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
        ItemType = 5,
        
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

#pragma warning restore 1591
