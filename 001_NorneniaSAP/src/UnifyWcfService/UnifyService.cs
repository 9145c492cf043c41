namespace Nornenia.SAP.UnifyWcfService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocListFilterOperator", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum DocListFilterOperator {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equal,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Greater,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterOrEqual,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Less,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessOrEqual,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Like,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Contains,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EndsWith,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        In,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Between,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocListPropertyType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum DocListPropertyType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StringValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IntValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BooleanValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LongValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShortValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DoubleValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DecimalValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTimeValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DateTimeOffsetValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ByteValue,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ObjectValue,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocTemplateChanges", Namespace="http://schemas.datacontract.org/2004/07/cyroRel.Common.DocTemplates")]
    internal enum DocTemplateChanges : uint {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unchanged = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateCreated = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateChanged = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateDeleted = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HierarchyDocumentChanged = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateNotFound = 65536,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateNotCreated = 131072,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocTemplateHasHierarchyDocuments = 262144,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocumentField", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum DocumentField {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Id,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ContentCount,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreatorName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreationDate,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckoutStatus,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckoutName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckoutMaschine,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Version,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedDate,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedName = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LastModifiedMachine,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deleted,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImportName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hash,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RelHash,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebDavName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreatorId = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SysType,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IconOverlay = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileSize,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Extension,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemUri,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Revision,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RevisionStatus,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemStatus,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CustomStatus,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckoutId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CheckoutDate,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="DocumentVisibility", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum DocumentVisibility {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NewClassification = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EditClassification = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Properties = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentToolTip = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchResult = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VersionGrid = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DocumentGrid = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 127,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ElementField", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ElementField {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Id,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SiteId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImportName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deleted,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebDavName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ElementType,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreatorId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreationDate,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedDate,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Description,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ParentId = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShareId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImageEID = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FormatId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Number15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IconOverlay,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemUri,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Image,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImagePath,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreatorName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedId,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModifiedName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ParentWebDavName,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemStatus,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CustomStatus,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ElementFormatScope", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ElementFormatScope {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToElement,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToAllChildren,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToLevel,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToSite,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToChildren,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyToElementAndChildren,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ElementType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ElementType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Undefined,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Root,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Organization,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Department,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Shelf,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Register,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.FlagsAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ElementVisibility", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum ElementVisibility {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NewClassification = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EditClassification = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Properties = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ElementToolTip = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SearchResult = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Default = 31,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileSize", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common.Search")]
    internal enum FileSize {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Empty,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tiny,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Small,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medium,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Large,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Huge,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VeryHuge,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileSize", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum FileSize1 {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Empty,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tiny,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Small,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medium,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Large,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Huge,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VeryHuge,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyItemStatus", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum HierarchyItemStatus {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Shared,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Reminder,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Link,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Relations,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchySiteType", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal enum HierarchySiteType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GlobalSites,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MySites,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SharedSites,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RecycleBin,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MailBox,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AUSites,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HierarchyTypeWCF", Namespace="http://schemas.datacontract.org/2004/07/cyroRel.Common")]
    internal enum HierarchyTypeWCF {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotSet,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standard,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Classification,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        XML,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AUView,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Share,
    }
}

namespace Nornenia.SAP.UnifyWcfService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/", ConfigurationName="UnifyWcfService.IUnifyFeed")]
    internal interface IUnifyFeed {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/IUnifyFeed/GetFeed", ReplyAction="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/IUnifyFeed/GetFeedResponse")]
        System.ServiceModel.Syndication.SyndicationFeedFormatter GetFeed();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/IUnifyFeed/GetFeed", ReplyAction="http://www.archivevendor.example/webservices/NORNENIA-STORAGE/IUnifyFeed/GetFeedResponse")]
        System.Threading.Tasks.Task<System.ServiceModel.Syndication.SyndicationFeedFormatter> GetFeedAsync();
    }
}
