namespace Nornenia.SAP.UnifyWcfService
{
    using System.Runtime.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerSettings", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
    [System.SerializableAttribute()]
    internal partial class ServerSettings : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.Dictionary<string, ArchiveOptions> ArchiveOptionsPerItemUriField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BrandingLogoHyperlinkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BrandingLogoNameField;
        
        private int CategoryContextorMaxItemCountField;
        
        private System.Collections.Generic.List<string> CategoryContextorsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> CategoryContextorsPerItemUriField;

        private bool DeleteDocumentsInArchiveField;
        private int DocumentAndElementRetentionTimeField;
        private bool ExchangeChangeIconField;
        private bool ExchangeCreateStubField;
        private bool ExchangeDeleteEmailField;
        private int GlobalArchiveIdField;
        private string GlobalArchiveNameField;
        private int GlobalArchiveUnitIdField;
        private bool GlobalSiteVisibleField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool HideSkypeInRibbonField;
        
        private bool IfFileAlreadyExistsInArchiveOnlyAllowLinksField;
        private string ImageDocumentNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LanguageField;
        
        private string LocalPluginsPathField;
        private int MailArchiveIdField;
        private string MailArchiveNameField;
        private int MailArchiveUnitIdField;
        private bool MailBoxVisibleField;
        private int MyArchiveIdField;
        private string MyArchiveNameField;
        private int MyArchiveUnitIdField;
        private bool MySiteVisibleField;
        private bool RecycleBinVisibleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupSenderAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupSenderNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTemplateDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTemplateDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTemplateElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTemplateElementENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTitleDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTitleDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTitleElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderGroupTitleElementENField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderSenderAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderSenderNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTemplateDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTemplateDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTemplateElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTemplateElementENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTitleDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTitleDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTitleElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReminderTitleElementENField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupSenderAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupSenderNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTemplateDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTemplateDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTemplateElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTemplateElementENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTitleDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTitleDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTitleElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareGroupTitleElementENField;
 
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareSenderAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareSenderNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTemplateDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTemplateDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTemplateElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTemplateElementENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTitleDocumentDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTitleDocumentENField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTitleElementDEField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ShareTitleElementENField;

        private bool SharedSiteVisibleField;
        
        private string ShellLocalMirrorRootField;
        private string ShellLocalWatchRootField;
        
        private int ShellSyncIntervalField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> WFAppsField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WFGroupField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WFHSServiceUrlField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WFHomeUrlField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WFIsEnabledField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WFPortalConnectorUrlField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string WFServerUrlField;
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool WFShouldOpenExternalField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<string> WebDavExtensionsField;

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
        internal System.Collections.Generic.Dictionary<string, ArchiveOptions> ArchiveOptionsPerItemUri {
            get {
                return this.ArchiveOptionsPerItemUriField;
            }
            set {
                if ((object.ReferenceEquals(this.ArchiveOptionsPerItemUriField, value) != true)) {
                    this.ArchiveOptionsPerItemUriField = value;
                    this.RaisePropertyChanged("ArchiveOptionsPerItemUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string BrandingLogoHyperlink {
            get {
                return this.BrandingLogoHyperlinkField;
            }
            set {
                if ((object.ReferenceEquals(this.BrandingLogoHyperlinkField, value) != true)) {
                    this.BrandingLogoHyperlinkField = value;
                    this.RaisePropertyChanged("BrandingLogoHyperlink");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string BrandingLogoName {
            get {
                return this.BrandingLogoNameField;
            }
            set {
                if ((object.ReferenceEquals(this.BrandingLogoNameField, value) != true)) {
                    this.BrandingLogoNameField = value;
                    this.RaisePropertyChanged("BrandingLogoName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int CategoryContextorMaxItemCount {
            get {
                return this.CategoryContextorMaxItemCountField;
            }
            set {
                if ((this.CategoryContextorMaxItemCountField.Equals(value) != true)) {
                    this.CategoryContextorMaxItemCountField = value;
                    this.RaisePropertyChanged("CategoryContextorMaxItemCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal System.Collections.Generic.List<string> CategoryContextors {
            get {
                return this.CategoryContextorsField;
            }
            set {
                if ((object.ReferenceEquals(this.CategoryContextorsField, value) != true)) {
                    this.CategoryContextorsField = value;
                    this.RaisePropertyChanged("CategoryContextors");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> CategoryContextorsPerItemUri {
            get {
                return this.CategoryContextorsPerItemUriField;
            }
            set {
                if ((object.ReferenceEquals(this.CategoryContextorsPerItemUriField, value) != true)) {
                    this.CategoryContextorsPerItemUriField = value;
                    this.RaisePropertyChanged("CategoryContextorsPerItemUri");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool DeleteDocumentsInArchive {
            get {
                return this.DeleteDocumentsInArchiveField;
            }
            set {
                if ((this.DeleteDocumentsInArchiveField.Equals(value) != true)) {
                    this.DeleteDocumentsInArchiveField = value;
                    this.RaisePropertyChanged("DeleteDocumentsInArchive");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int DocumentAndElementRetentionTime {
            get {
                return this.DocumentAndElementRetentionTimeField;
            }
            set {
                if ((this.DocumentAndElementRetentionTimeField.Equals(value) != true)) {
                    this.DocumentAndElementRetentionTimeField = value;
                    this.RaisePropertyChanged("DocumentAndElementRetentionTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool ExchangeChangeIcon {
            get {
                return this.ExchangeChangeIconField;
            }
            set {
                if ((this.ExchangeChangeIconField.Equals(value) != true)) {
                    this.ExchangeChangeIconField = value;
                    this.RaisePropertyChanged("ExchangeChangeIcon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool ExchangeCreateStub {
            get {
                return this.ExchangeCreateStubField;
            }
            set {
                if ((this.ExchangeCreateStubField.Equals(value) != true)) {
                    this.ExchangeCreateStubField = value;
                    this.RaisePropertyChanged("ExchangeCreateStub");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool ExchangeDeleteEmail {
            get {
                return this.ExchangeDeleteEmailField;
            }
            set {
                if ((this.ExchangeDeleteEmailField.Equals(value) != true)) {
                    this.ExchangeDeleteEmailField = value;
                    this.RaisePropertyChanged("ExchangeDeleteEmail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int GlobalArchiveId {
            get {
                return this.GlobalArchiveIdField;
            }
            set {
                if ((this.GlobalArchiveIdField.Equals(value) != true)) {
                    this.GlobalArchiveIdField = value;
                    this.RaisePropertyChanged("GlobalArchiveId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string GlobalArchiveName {
            get {
                return this.GlobalArchiveNameField;
            }
            set {
                if ((object.ReferenceEquals(this.GlobalArchiveNameField, value) != true)) {
                    this.GlobalArchiveNameField = value;
                    this.RaisePropertyChanged("GlobalArchiveName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int GlobalArchiveUnitId {
            get {
                return this.GlobalArchiveUnitIdField;
            }
            set {
                if ((this.GlobalArchiveUnitIdField.Equals(value) != true)) {
                    this.GlobalArchiveUnitIdField = value;
                    this.RaisePropertyChanged("GlobalArchiveUnitId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool GlobalSiteVisible {
            get {
                return this.GlobalSiteVisibleField;
            }
            set {
                if ((this.GlobalSiteVisibleField.Equals(value) != true)) {
                    this.GlobalSiteVisibleField = value;
                    this.RaisePropertyChanged("GlobalSiteVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool HideSkypeInRibbon {
            get {
                return this.HideSkypeInRibbonField;
            }
            set {
                if ((this.HideSkypeInRibbonField.Equals(value) != true)) {
                    this.HideSkypeInRibbonField = value;
                    this.RaisePropertyChanged("HideSkypeInRibbon");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool IfFileAlreadyExistsInArchiveOnlyAllowLinks {
            get {
                return this.IfFileAlreadyExistsInArchiveOnlyAllowLinksField;
            }
            set {
                if ((this.IfFileAlreadyExistsInArchiveOnlyAllowLinksField.Equals(value) != true)) {
                    this.IfFileAlreadyExistsInArchiveOnlyAllowLinksField = value;
                    this.RaisePropertyChanged("IfFileAlreadyExistsInArchiveOnlyAllowLinks");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string ImageDocumentName {
            get {
                return this.ImageDocumentNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ImageDocumentNameField, value) != true)) {
                    this.ImageDocumentNameField = value;
                    this.RaisePropertyChanged("ImageDocumentName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string Language {
            get {
                return this.LanguageField;
            }
            set {
                if ((object.ReferenceEquals(this.LanguageField, value) != true)) {
                    this.LanguageField = value;
                    this.RaisePropertyChanged("Language");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string LocalPluginsPath {
            get {
                return this.LocalPluginsPathField;
            }
            set {
                if ((object.ReferenceEquals(this.LocalPluginsPathField, value) != true)) {
                    this.LocalPluginsPathField = value;
                    this.RaisePropertyChanged("LocalPluginsPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int MailArchiveId {
            get {
                return this.MailArchiveIdField;
            }
            set {
                if ((this.MailArchiveIdField.Equals(value) != true)) {
                    this.MailArchiveIdField = value;
                    this.RaisePropertyChanged("MailArchiveId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string MailArchiveName {
            get {
                return this.MailArchiveNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MailArchiveNameField, value) != true)) {
                    this.MailArchiveNameField = value;
                    this.RaisePropertyChanged("MailArchiveName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int MailArchiveUnitId {
            get {
                return this.MailArchiveUnitIdField;
            }
            set {
                if ((this.MailArchiveUnitIdField.Equals(value) != true)) {
                    this.MailArchiveUnitIdField = value;
                    this.RaisePropertyChanged("MailArchiveUnitId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool MailBoxVisible {
            get {
                return this.MailBoxVisibleField;
            }
            set {
                if ((this.MailBoxVisibleField.Equals(value) != true)) {
                    this.MailBoxVisibleField = value;
                    this.RaisePropertyChanged("MailBoxVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int MyArchiveId {
            get {
                return this.MyArchiveIdField;
            }
            set {
                if ((this.MyArchiveIdField.Equals(value) != true)) {
                    this.MyArchiveIdField = value;
                    this.RaisePropertyChanged("MyArchiveId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string MyArchiveName {
            get {
                return this.MyArchiveNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MyArchiveNameField, value) != true)) {
                    this.MyArchiveNameField = value;
                    this.RaisePropertyChanged("MyArchiveName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int MyArchiveUnitId {
            get {
                return this.MyArchiveUnitIdField;
            }
            set {
                if ((this.MyArchiveUnitIdField.Equals(value) != true)) {
                    this.MyArchiveUnitIdField = value;
                    this.RaisePropertyChanged("MyArchiveUnitId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool MySiteVisible {
            get {
                return this.MySiteVisibleField;
            }
            set {
                if ((this.MySiteVisibleField.Equals(value) != true)) {
                    this.MySiteVisibleField = value;
                    this.RaisePropertyChanged("MySiteVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool RecycleBinVisible {
            get {
                return this.RecycleBinVisibleField;
            }
            set {
                if ((this.RecycleBinVisibleField.Equals(value) != true)) {
                    this.RecycleBinVisibleField = value;
                    this.RaisePropertyChanged("RecycleBinVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupSenderAddress {
            get {
                return this.ReminderGroupSenderAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupSenderAddressField, value) != true)) {
                    this.ReminderGroupSenderAddressField = value;
                    this.RaisePropertyChanged("ReminderGroupSenderAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupSenderName {
            get {
                return this.ReminderGroupSenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupSenderNameField, value) != true)) {
                    this.ReminderGroupSenderNameField = value;
                    this.RaisePropertyChanged("ReminderGroupSenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTemplateDocumentDE {
            get {
                return this.ReminderGroupTemplateDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTemplateDocumentDEField, value) != true)) {
                    this.ReminderGroupTemplateDocumentDEField = value;
                    this.RaisePropertyChanged("ReminderGroupTemplateDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTemplateDocumentEN {
            get {
                return this.ReminderGroupTemplateDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTemplateDocumentENField, value) != true)) {
                    this.ReminderGroupTemplateDocumentENField = value;
                    this.RaisePropertyChanged("ReminderGroupTemplateDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTemplateElementDE {
            get {
                return this.ReminderGroupTemplateElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTemplateElementDEField, value) != true)) {
                    this.ReminderGroupTemplateElementDEField = value;
                    this.RaisePropertyChanged("ReminderGroupTemplateElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTemplateElementEN {
            get {
                return this.ReminderGroupTemplateElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTemplateElementENField, value) != true)) {
                    this.ReminderGroupTemplateElementENField = value;
                    this.RaisePropertyChanged("ReminderGroupTemplateElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTitleDocumentDE {
            get {
                return this.ReminderGroupTitleDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTitleDocumentDEField, value) != true)) {
                    this.ReminderGroupTitleDocumentDEField = value;
                    this.RaisePropertyChanged("ReminderGroupTitleDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTitleDocumentEN {
            get {
                return this.ReminderGroupTitleDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTitleDocumentENField, value) != true)) {
                    this.ReminderGroupTitleDocumentENField = value;
                    this.RaisePropertyChanged("ReminderGroupTitleDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTitleElementDE {
            get {
                return this.ReminderGroupTitleElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTitleElementDEField, value) != true)) {
                    this.ReminderGroupTitleElementDEField = value;
                    this.RaisePropertyChanged("ReminderGroupTitleElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderGroupTitleElementEN {
            get {
                return this.ReminderGroupTitleElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderGroupTitleElementENField, value) != true)) {
                    this.ReminderGroupTitleElementENField = value;
                    this.RaisePropertyChanged("ReminderGroupTitleElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderSenderAddress {
            get {
                return this.ReminderSenderAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderSenderAddressField, value) != true)) {
                    this.ReminderSenderAddressField = value;
                    this.RaisePropertyChanged("ReminderSenderAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderSenderName {
            get {
                return this.ReminderSenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderSenderNameField, value) != true)) {
                    this.ReminderSenderNameField = value;
                    this.RaisePropertyChanged("ReminderSenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTemplateDocumentDE {
            get {
                return this.ReminderTemplateDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTemplateDocumentDEField, value) != true)) {
                    this.ReminderTemplateDocumentDEField = value;
                    this.RaisePropertyChanged("ReminderTemplateDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTemplateDocumentEN {
            get {
                return this.ReminderTemplateDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTemplateDocumentENField, value) != true)) {
                    this.ReminderTemplateDocumentENField = value;
                    this.RaisePropertyChanged("ReminderTemplateDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTemplateElementDE {
            get {
                return this.ReminderTemplateElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTemplateElementDEField, value) != true)) {
                    this.ReminderTemplateElementDEField = value;
                    this.RaisePropertyChanged("ReminderTemplateElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTemplateElementEN {
            get {
                return this.ReminderTemplateElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTemplateElementENField, value) != true)) {
                    this.ReminderTemplateElementENField = value;
                    this.RaisePropertyChanged("ReminderTemplateElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTitleDocumentDE {
            get {
                return this.ReminderTitleDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTitleDocumentDEField, value) != true)) {
                    this.ReminderTitleDocumentDEField = value;
                    this.RaisePropertyChanged("ReminderTitleDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTitleDocumentEN {
            get {
                return this.ReminderTitleDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTitleDocumentENField, value) != true)) {
                    this.ReminderTitleDocumentENField = value;
                    this.RaisePropertyChanged("ReminderTitleDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTitleElementDE {
            get {
                return this.ReminderTitleElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTitleElementDEField, value) != true)) {
                    this.ReminderTitleElementDEField = value;
                    this.RaisePropertyChanged("ReminderTitleElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ReminderTitleElementEN {
            get {
                return this.ReminderTitleElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ReminderTitleElementENField, value) != true)) {
                    this.ReminderTitleElementENField = value;
                    this.RaisePropertyChanged("ReminderTitleElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupSenderAddress {
            get {
                return this.ShareGroupSenderAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupSenderAddressField, value) != true)) {
                    this.ShareGroupSenderAddressField = value;
                    this.RaisePropertyChanged("ShareGroupSenderAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupSenderName {
            get {
                return this.ShareGroupSenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupSenderNameField, value) != true)) {
                    this.ShareGroupSenderNameField = value;
                    this.RaisePropertyChanged("ShareGroupSenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTemplateDocumentDE {
            get {
                return this.ShareGroupTemplateDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTemplateDocumentDEField, value) != true)) {
                    this.ShareGroupTemplateDocumentDEField = value;
                    this.RaisePropertyChanged("ShareGroupTemplateDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTemplateDocumentEN {
            get {
                return this.ShareGroupTemplateDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTemplateDocumentENField, value) != true)) {
                    this.ShareGroupTemplateDocumentENField = value;
                    this.RaisePropertyChanged("ShareGroupTemplateDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTemplateElementDE {
            get {
                return this.ShareGroupTemplateElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTemplateElementDEField, value) != true)) {
                    this.ShareGroupTemplateElementDEField = value;
                    this.RaisePropertyChanged("ShareGroupTemplateElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTemplateElementEN {
            get {
                return this.ShareGroupTemplateElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTemplateElementENField, value) != true)) {
                    this.ShareGroupTemplateElementENField = value;
                    this.RaisePropertyChanged("ShareGroupTemplateElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTitleDocumentDE {
            get {
                return this.ShareGroupTitleDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTitleDocumentDEField, value) != true)) {
                    this.ShareGroupTitleDocumentDEField = value;
                    this.RaisePropertyChanged("ShareGroupTitleDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTitleDocumentEN {
            get {
                return this.ShareGroupTitleDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTitleDocumentENField, value) != true)) {
                    this.ShareGroupTitleDocumentENField = value;
                    this.RaisePropertyChanged("ShareGroupTitleDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTitleElementDE {
            get {
                return this.ShareGroupTitleElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTitleElementDEField, value) != true)) {
                    this.ShareGroupTitleElementDEField = value;
                    this.RaisePropertyChanged("ShareGroupTitleElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareGroupTitleElementEN {
            get {
                return this.ShareGroupTitleElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareGroupTitleElementENField, value) != true)) {
                    this.ShareGroupTitleElementENField = value;
                    this.RaisePropertyChanged("ShareGroupTitleElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareSenderAddress {
            get {
                return this.ShareSenderAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareSenderAddressField, value) != true)) {
                    this.ShareSenderAddressField = value;
                    this.RaisePropertyChanged("ShareSenderAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareSenderName {
            get {
                return this.ShareSenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareSenderNameField, value) != true)) {
                    this.ShareSenderNameField = value;
                    this.RaisePropertyChanged("ShareSenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTemplateDocumentDE {
            get {
                return this.ShareTemplateDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTemplateDocumentDEField, value) != true)) {
                    this.ShareTemplateDocumentDEField = value;
                    this.RaisePropertyChanged("ShareTemplateDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTemplateDocumentEN {
            get {
                return this.ShareTemplateDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTemplateDocumentENField, value) != true)) {
                    this.ShareTemplateDocumentENField = value;
                    this.RaisePropertyChanged("ShareTemplateDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTemplateElementDE {
            get {
                return this.ShareTemplateElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTemplateElementDEField, value) != true)) {
                    this.ShareTemplateElementDEField = value;
                    this.RaisePropertyChanged("ShareTemplateElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTemplateElementEN {
            get {
                return this.ShareTemplateElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTemplateElementENField, value) != true)) {
                    this.ShareTemplateElementENField = value;
                    this.RaisePropertyChanged("ShareTemplateElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTitleDocumentDE {
            get {
                return this.ShareTitleDocumentDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTitleDocumentDEField, value) != true)) {
                    this.ShareTitleDocumentDEField = value;
                    this.RaisePropertyChanged("ShareTitleDocumentDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTitleDocumentEN {
            get {
                return this.ShareTitleDocumentENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTitleDocumentENField, value) != true)) {
                    this.ShareTitleDocumentENField = value;
                    this.RaisePropertyChanged("ShareTitleDocumentEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTitleElementDE {
            get {
                return this.ShareTitleElementDEField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTitleElementDEField, value) != true)) {
                    this.ShareTitleElementDEField = value;
                    this.RaisePropertyChanged("ShareTitleElementDE");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string ShareTitleElementEN {
            get {
                return this.ShareTitleElementENField;
            }
            set {
                if ((object.ReferenceEquals(this.ShareTitleElementENField, value) != true)) {
                    this.ShareTitleElementENField = value;
                    this.RaisePropertyChanged("ShareTitleElementEN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal bool SharedSiteVisible {
            get {
                return this.SharedSiteVisibleField;
            }
            set {
                if ((this.SharedSiteVisibleField.Equals(value) != true)) {
                    this.SharedSiteVisibleField = value;
                    this.RaisePropertyChanged("SharedSiteVisible");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string ShellLocalMirrorRoot {
            get {
                return this.ShellLocalMirrorRootField;
            }
            set {
                if ((object.ReferenceEquals(this.ShellLocalMirrorRootField, value) != true)) {
                    this.ShellLocalMirrorRootField = value;
                    this.RaisePropertyChanged("ShellLocalMirrorRoot");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal string ShellLocalWatchRoot {
            get {
                return this.ShellLocalWatchRootField;
            }
            set {
                if ((object.ReferenceEquals(this.ShellLocalWatchRootField, value) != true)) {
                    this.ShellLocalWatchRootField = value;
                    this.RaisePropertyChanged("ShellLocalWatchRoot");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        internal int ShellSyncInterval {
            get {
                return this.ShellSyncIntervalField;
            }
            set {
                if ((this.ShellSyncIntervalField.Equals(value) != true)) {
                    this.ShellSyncIntervalField = value;
                    this.RaisePropertyChanged("ShellSyncInterval");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<string> WFApps {
            get {
                return this.WFAppsField;
            }
            set {
                if ((object.ReferenceEquals(this.WFAppsField, value) != true)) {
                    this.WFAppsField = value;
                    this.RaisePropertyChanged("WFApps");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal int WFGroup {
            get {
                return this.WFGroupField;
            }
            set {
                if ((this.WFGroupField.Equals(value) != true)) {
                    this.WFGroupField = value;
                    this.RaisePropertyChanged("WFGroup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WFHSServiceUrl {
            get {
                return this.WFHSServiceUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.WFHSServiceUrlField, value) != true)) {
                    this.WFHSServiceUrlField = value;
                    this.RaisePropertyChanged("WFHSServiceUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WFHomeUrl {
            get {
                return this.WFHomeUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.WFHomeUrlField, value) != true)) {
                    this.WFHomeUrlField = value;
                    this.RaisePropertyChanged("WFHomeUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool WFIsEnabled {
            get {
                return this.WFIsEnabledField;
            }
            set {
                if ((this.WFIsEnabledField.Equals(value) != true)) {
                    this.WFIsEnabledField = value;
                    this.RaisePropertyChanged("WFIsEnabled");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WFPortalConnectorUrl {
            get {
                return this.WFPortalConnectorUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.WFPortalConnectorUrlField, value) != true)) {
                    this.WFPortalConnectorUrlField = value;
                    this.RaisePropertyChanged("WFPortalConnectorUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal string WFServerUrl {
            get {
                return this.WFServerUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.WFServerUrlField, value) != true)) {
                    this.WFServerUrlField = value;
                    this.RaisePropertyChanged("WFServerUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal bool WFShouldOpenExternal {
            get {
                return this.WFShouldOpenExternalField;
            }
            set {
                if ((this.WFShouldOpenExternalField.Equals(value) != true)) {
                    this.WFShouldOpenExternalField = value;
                    this.RaisePropertyChanged("WFShouldOpenExternal");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        internal System.Collections.Generic.List<string> WebDavExtensions {
            get {
                return this.WebDavExtensionsField;
            }
            set {
                if ((object.ReferenceEquals(this.WebDavExtensionsField, value) != true)) {
                    this.WebDavExtensionsField = value;
                    this.RaisePropertyChanged("WebDavExtensions");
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
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="ServerSettings.ArchiveOptions", Namespace="http://schemas.datacontract.org/2004/07/Nornenia.Unify.Common")]
        [System.SerializableAttribute()]
        internal partial class ArchiveOptions : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            private System.Nullable<int> RetentionTimeMonthField;
            
            private int StorageSchemeField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            internal System.Nullable<int> RetentionTimeMonth {
                get {
                    return this.RetentionTimeMonthField;
                }
                set {
                    if ((this.RetentionTimeMonthField.Equals(value) != true)) {
                        this.RetentionTimeMonthField = value;
                        this.RaisePropertyChanged("RetentionTimeMonth");
                    }
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
            internal int StorageScheme {
                get {
                    return this.StorageSchemeField;
                }
                set {
                    if ((this.StorageSchemeField.Equals(value) != true)) {
                        this.StorageSchemeField = value;
                        this.RaisePropertyChanged("StorageScheme");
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
}
