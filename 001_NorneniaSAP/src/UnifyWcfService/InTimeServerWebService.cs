namespace Nornenia.SAP.UnifyWcfService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FieldViewSettings", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Nornenia.SAP.UnifyWcfService.DocumentFieldViewSettings))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Nornenia.SAP.UnifyWcfService.ElementFieldViewSettings))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Nornenia.SAP.UnifyWcfService.MailFieldViewSettings))]
    internal class FieldViewSettings : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ColumnNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommonNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ExcludeGlobalSearchField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExtendedDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsMultipleSelectionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LookupRepositoryIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxLengthField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ReadOnlyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private char SeparatorCharField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SystemFieldField;
        
        private string Captionk__BackingFieldField;
        
        private int ColumnWidthk__BackingFieldField;
        
        private Nornenia.SAP.UnifyWcfService.CustomFormats Formatk__BackingFieldField;
        
        private bool IsRequiredk__BackingFieldField;
        
        private bool IsSearchFieldk__BackingFieldField;
        
        private int Orderk__BackingFieldField;
        
        private bool Visiblek__BackingFieldField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ColumnName {
            get {
                return this.ColumnNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ColumnNameField, value) != true)) {
                    this.ColumnNameField = value;
                    this.RaisePropertyChanged("ColumnName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string CommonName {
            get {
                return this.CommonNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CommonNameField, value) != true)) {
                    this.CommonNameField = value;
                    this.RaisePropertyChanged("CommonName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool ExcludeGlobalSearch {
            get {
                return this.ExcludeGlobalSearchField;
            }
            set {
                if ((this.ExcludeGlobalSearchField.Equals(value) != true)) {
                    this.ExcludeGlobalSearchField = value;
                    this.RaisePropertyChanged("ExcludeGlobalSearch");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ExtendedData {
            get {
                return this.ExtendedDataField;
            }
            set {
                if ((object.ReferenceEquals(this.ExtendedDataField, value) != true)) {
                    this.ExtendedDataField = value;
                    this.RaisePropertyChanged("ExtendedData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsMultipleSelection {
            get {
                return this.IsMultipleSelectionField;
            }
            set {
                if ((this.IsMultipleSelectionField.Equals(value) != true)) {
                    this.IsMultipleSelectionField = value;
                    this.RaisePropertyChanged("IsMultipleSelection");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int LocID {
            get {
                return this.LocIDField;
            }
            set {
                if ((this.LocIDField.Equals(value) != true)) {
                    this.LocIDField = value;
                    this.RaisePropertyChanged("LocID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int LookupRepositoryId {
            get {
                return this.LookupRepositoryIdField;
            }
            set {
                if ((this.LookupRepositoryIdField.Equals(value) != true)) {
                    this.LookupRepositoryIdField = value;
                    this.RaisePropertyChanged("LookupRepositoryId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int MaxLength {
            get {
                return this.MaxLengthField;
            }
            set {
                if ((this.MaxLengthField.Equals(value) != true)) {
                    this.MaxLengthField = value;
                    this.RaisePropertyChanged("MaxLength");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool ReadOnly {
            get {
                return this.ReadOnlyField;
            }
            set {
                if ((this.ReadOnlyField.Equals(value) != true)) {
                    this.ReadOnlyField = value;
                    this.RaisePropertyChanged("ReadOnly");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal char SeparatorChar {
            get {
                return this.SeparatorCharField;
            }
            set {
                if ((this.SeparatorCharField.Equals(value) != true)) {
                    this.SeparatorCharField = value;
                    this.RaisePropertyChanged("SeparatorChar");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool SystemField {
            get {
                return this.SystemFieldField;
            }
            set {
                if ((this.SystemFieldField.Equals(value) != true)) {
                    this.SystemFieldField = value;
                    this.RaisePropertyChanged("SystemField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Caption>k__BackingField", IsRequired=true)]
        internal string Captionk__BackingField {
            get {
                return this.Captionk__BackingFieldField;
            }
            set {
                if ((object.ReferenceEquals(this.Captionk__BackingFieldField, value) != true)) {
                    this.Captionk__BackingFieldField = value;
                    this.RaisePropertyChanged("Captionk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<ColumnWidth>k__BackingField", IsRequired=true)]
        internal int ColumnWidthk__BackingField {
            get {
                return this.ColumnWidthk__BackingFieldField;
            }
            set {
                if ((this.ColumnWidthk__BackingFieldField.Equals(value) != true)) {
                    this.ColumnWidthk__BackingFieldField = value;
                    this.RaisePropertyChanged("ColumnWidthk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Format>k__BackingField", IsRequired=true)]
        internal Nornenia.SAP.UnifyWcfService.CustomFormats Formatk__BackingField {
            get {
                return this.Formatk__BackingFieldField;
            }
            set {
                if ((this.Formatk__BackingFieldField.Equals(value) != true)) {
                    this.Formatk__BackingFieldField = value;
                    this.RaisePropertyChanged("Formatk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<IsRequired>k__BackingField", IsRequired=true)]
        internal bool IsRequiredk__BackingField {
            get {
                return this.IsRequiredk__BackingFieldField;
            }
            set {
                if ((this.IsRequiredk__BackingFieldField.Equals(value) != true)) {
                    this.IsRequiredk__BackingFieldField = value;
                    this.RaisePropertyChanged("IsRequiredk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<IsSearchField>k__BackingField", IsRequired=true)]
        internal bool IsSearchFieldk__BackingField {
            get {
                return this.IsSearchFieldk__BackingFieldField;
            }
            set {
                if ((this.IsSearchFieldk__BackingFieldField.Equals(value) != true)) {
                    this.IsSearchFieldk__BackingFieldField = value;
                    this.RaisePropertyChanged("IsSearchFieldk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Order>k__BackingField", IsRequired=true)]
        internal int Orderk__BackingField {
            get {
                return this.Orderk__BackingFieldField;
            }
            set {
                if ((this.Orderk__BackingFieldField.Equals(value) != true)) {
                    this.Orderk__BackingFieldField = value;
                    this.RaisePropertyChanged("Orderk__BackingField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Name="<Visible>k__BackingField", IsRequired=true)]
        internal bool Visiblek__BackingField {
            get {
                return this.Visiblek__BackingFieldField;
            }
            set {
                if ((this.Visiblek__BackingFieldField.Equals(value) != true)) {
                    this.Visiblek__BackingFieldField = value;
                    this.RaisePropertyChanged("Visiblek__BackingField");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchFormInfo", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal class SearchFormInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.SearchForm FormField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FormIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ItemUriField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.SearchForm Form {
            get {
                return this.FormField;
            }
            set {
                if ((object.ReferenceEquals(this.FormField, value) != true)) {
                    this.FormField = value;
                    this.RaisePropertyChanged("Form");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int FormID {
            get {
                return this.FormIDField;
            }
            set {
                if ((this.FormIDField.Equals(value) != true)) {
                    this.FormIDField = value;
                    this.RaisePropertyChanged("FormID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Header {
            get {
                return this.HeaderField;
            }
            set {
                if ((object.ReferenceEquals(this.HeaderField, value) != true)) {
                    this.HeaderField = value;
                    this.RaisePropertyChanged("Header");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ItemUri {
            get {
                return this.ItemUriField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemUriField, value) != true)) {
                    this.ItemUriField = value;
                    this.RaisePropertyChanged("ItemUri");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchForm", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal class SearchForm : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<Nornenia.SAP.UnifyWcfService.SearchParam> AdditionalParamsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<Nornenia.SAP.UnifyWcfService.SearchFormAttribute> AttributesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AutoBrowseToItemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HeaderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsDefaultLayoutField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ItemURIField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LayoutField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SearchContextFormField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.HierarchySiteType SiteTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SortByFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.MailField SortByMailFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SortDescendingField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<Nornenia.SAP.UnifyWcfService.SearchParam> AdditionalParams {
            get {
                return this.AdditionalParamsField;
            }
            set {
                if ((object.ReferenceEquals(this.AdditionalParamsField, value) != true)) {
                    this.AdditionalParamsField = value;
                    this.RaisePropertyChanged("AdditionalParams");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<Nornenia.SAP.UnifyWcfService.SearchFormAttribute> Attributes {
            get {
                return this.AttributesField;
            }
            set {
                if ((object.ReferenceEquals(this.AttributesField, value) != true)) {
                    this.AttributesField = value;
                    this.RaisePropertyChanged("Attributes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool AutoBrowseToItem {
            get {
                return this.AutoBrowseToItemField;
            }
            set {
                if ((this.AutoBrowseToItemField.Equals(value) != true)) {
                    this.AutoBrowseToItemField = value;
                    this.RaisePropertyChanged("AutoBrowseToItem");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Header {
            get {
                return this.HeaderField;
            }
            set {
                if ((object.ReferenceEquals(this.HeaderField, value) != true)) {
                    this.HeaderField = value;
                    this.RaisePropertyChanged("Header");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int ID {
            get {
                return this.IDField;
            }
            set {
                if ((this.IDField.Equals(value) != true)) {
                    this.IDField = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsDefaultLayout {
            get {
                return this.IsDefaultLayoutField;
            }
            set {
                if ((this.IsDefaultLayoutField.Equals(value) != true)) {
                    this.IsDefaultLayoutField = value;
                    this.RaisePropertyChanged("IsDefaultLayout");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ItemURI {
            get {
                return this.ItemURIField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemURIField, value) != true)) {
                    this.ItemURIField = value;
                    this.RaisePropertyChanged("ItemURI");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Layout {
            get {
                return this.LayoutField;
            }
            set {
                if ((object.ReferenceEquals(this.LayoutField, value) != true)) {
                    this.LayoutField = value;
                    this.RaisePropertyChanged("Layout");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string SearchContextForm {
            get {
                return this.SearchContextFormField;
            }
            set {
                if ((object.ReferenceEquals(this.SearchContextFormField, value) != true)) {
                    this.SearchContextFormField = value;
                    this.RaisePropertyChanged("SearchContextForm");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.HierarchySiteType SiteType {
            get {
                return this.SiteTypeField;
            }
            set {
                if ((this.SiteTypeField.Equals(value) != true)) {
                    this.SiteTypeField = value;
                    this.RaisePropertyChanged("SiteType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string SortByField {
            get {
                return this.SortByFieldField;
            }
            set {
                if ((object.ReferenceEquals(this.SortByFieldField, value) != true)) {
                    this.SortByFieldField = value;
                    this.RaisePropertyChanged("SortByField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.MailField SortByMailField {
            get {
                return this.SortByMailFieldField;
            }
            set {
                if ((this.SortByMailFieldField.Equals(value) != true)) {
                    this.SortByMailFieldField = value;
                    this.RaisePropertyChanged("SortByMailField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool SortDescending {
            get {
                return this.SortDescendingField;
            }
            set {
                if ((this.SortDescendingField.Equals(value) != true)) {
                    this.SortDescendingField = value;
                    this.RaisePropertyChanged("SortDescending");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchFormAttribute", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal class SearchFormAttribute : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<float> BoostLeafNodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CaptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.SearchFormFieldDisplayTypeEnum DefaultDisplayTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> DefaultSearchAttributeStringField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldCommonNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FieldNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.SearchFormFieldTypeEnum FieldTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsVisibleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool KeywordFieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int LocalizationIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.SearchFormFieldNodeType NodeTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int OrderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.SearchFormAttributeType SearchFormAttributeTypeField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Nullable<float> BoostLeafNode {
            get {
                return this.BoostLeafNodeField;
            }
            set {
                if ((this.BoostLeafNodeField.Equals(value) != true)) {
                    this.BoostLeafNodeField = value;
                    this.RaisePropertyChanged("BoostLeafNode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Caption {
            get {
                return this.CaptionField;
            }
            set {
                if ((object.ReferenceEquals(this.CaptionField, value) != true)) {
                    this.CaptionField = value;
                    this.RaisePropertyChanged("Caption");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.SearchFormFieldDisplayTypeEnum DefaultDisplayType {
            get {
                return this.DefaultDisplayTypeField;
            }
            set {
                if ((this.DefaultDisplayTypeField.Equals(value) != true)) {
                    this.DefaultDisplayTypeField = value;
                    this.RaisePropertyChanged("DefaultDisplayType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<string> DefaultSearchAttributeString {
            get {
                return this.DefaultSearchAttributeStringField;
            }
            set {
                if ((object.ReferenceEquals(this.DefaultSearchAttributeStringField, value) != true)) {
                    this.DefaultSearchAttributeStringField = value;
                    this.RaisePropertyChanged("DefaultSearchAttributeString");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string FieldCommonName {
            get {
                return this.FieldCommonNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldCommonNameField, value) != true)) {
                    this.FieldCommonNameField = value;
                    this.RaisePropertyChanged("FieldCommonName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string FieldName {
            get {
                return this.FieldNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FieldNameField, value) != true)) {
                    this.FieldNameField = value;
                    this.RaisePropertyChanged("FieldName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.SearchFormFieldTypeEnum FieldType {
            get {
                return this.FieldTypeField;
            }
            set {
                if ((this.FieldTypeField.Equals(value) != true)) {
                    this.FieldTypeField = value;
                    this.RaisePropertyChanged("FieldType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool IsVisible {
            get {
                return this.IsVisibleField;
            }
            set {
                if ((this.IsVisibleField.Equals(value) != true)) {
                    this.IsVisibleField = value;
                    this.RaisePropertyChanged("IsVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool KeywordField {
            get {
                return this.KeywordFieldField;
            }
            set {
                if ((this.KeywordFieldField.Equals(value) != true)) {
                    this.KeywordFieldField = value;
                    this.RaisePropertyChanged("KeywordField");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int LocalizationID {
            get {
                return this.LocalizationIDField;
            }
            set {
                if ((this.LocalizationIDField.Equals(value) != true)) {
                    this.LocalizationIDField = value;
                    this.RaisePropertyChanged("LocalizationID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.SearchFormFieldNodeType NodeType {
            get {
                return this.NodeTypeField;
            }
            set {
                if ((this.NodeTypeField.Equals(value) != true)) {
                    this.NodeTypeField = value;
                    this.RaisePropertyChanged("NodeType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int Order {
            get {
                return this.OrderField;
            }
            set {
                if ((this.OrderField.Equals(value) != true)) {
                    this.OrderField = value;
                    this.RaisePropertyChanged("Order");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.SearchFormAttributeType SearchFormAttributeType {
            get {
                return this.SearchFormAttributeTypeField;
            }
            set {
                if ((this.SearchFormAttributeTypeField.Equals(value) != true)) {
                    this.SearchFormAttributeTypeField = value;
                    this.RaisePropertyChanged("SearchFormAttributeType");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SiteItem", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal class SiteItem : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int HierarchyIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ItemUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Nornenia.SAP.UnifyWcfService.HierarchySiteType SiteTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WebDavNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int HierarchyId {
            get {
                return this.HierarchyIdField;
            }
            set {
                if ((this.HierarchyIdField.Equals(value) != true)) {
                    this.HierarchyIdField = value;
                    this.RaisePropertyChanged("HierarchyId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ItemUri {
            get {
                return this.ItemUriField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemUriField, value) != true)) {
                    this.ItemUriField = value;
                    this.RaisePropertyChanged("ItemUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal Nornenia.SAP.UnifyWcfService.HierarchySiteType SiteType {
            get {
                return this.SiteTypeField;
            }
            set {
                if ((this.SiteTypeField.Equals(value) != true)) {
                    this.SiteTypeField = value;
                    this.RaisePropertyChanged("SiteType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WebDavName {
            get {
                return this.WebDavNameField;
            }
            set {
                if ((object.ReferenceEquals(this.WebDavNameField, value) != true)) {
                    this.WebDavNameField = value;
                    this.RaisePropertyChanged("WebDavName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="BreadcrumbItem", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    internal class BreadcrumbItem : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AnyParentDeletedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool DeletedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ItemUriField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WebDavNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool AnyParentDeleted {
            get {
                return this.AnyParentDeletedField;
            }
            set {
                if ((this.AnyParentDeletedField.Equals(value) != true)) {
                    this.AnyParentDeletedField = value;
                    this.RaisePropertyChanged("AnyParentDeleted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool Deleted {
            get {
                return this.DeletedField;
            }
            set {
                if ((this.DeletedField.Equals(value) != true)) {
                    this.DeletedField = value;
                    this.RaisePropertyChanged("Deleted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ItemUri {
            get {
                return this.ItemUriField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemUriField, value) != true)) {
                    this.ItemUriField = value;
                    this.RaisePropertyChanged("ItemUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WebDavName {
            get {
                return this.WebDavNameField;
            }
            set {
                if ((object.ReferenceEquals(this.WebDavNameField, value) != true)) {
                    this.WebDavNameField = value;
                    this.RaisePropertyChanged("WebDavName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
