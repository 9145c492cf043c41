namespace Nornenia.SAP.UnifyWcfService {
    #pragma warning disable 1591
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class UnifyWcfClient : System.ServiceModel.ClientBase<IUnifyWcf>, IUnifyWcf {
        
        public UnifyWcfClient() {
        }
        
        public UnifyWcfClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public UnifyWcfClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UnifyWcfClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public UnifyWcfClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.List<MyUserResource> GetMyUserResources(System.Collections.Generic.List<MyUserResourceItem> resourceItems, System.Collections.Generic.List<MyUserResourceType> resourceTypes, bool includeImages, bool includeSearchCounts) {
            return base.Channel.GetMyUserResources(resourceItems, resourceTypes, includeImages, includeSearchCounts);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<MyUserResource>> GetMyUserResourcesAsync(System.Collections.Generic.List<MyUserResourceItem> resourceItems, System.Collections.Generic.List<MyUserResourceType> resourceTypes, bool includeImages, bool includeSearchCounts) {
            return base.Channel.GetMyUserResourcesAsync(resourceItems, resourceTypes, includeImages, includeSearchCounts);
        }
        
        public DocTemplateInfoBase DocTemplate_CreateOrGet(string documentItemUri, bool returnTemplate, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_CreateOrGet(documentItemUri, returnTemplate, pluginVersionForOldStyleTemplates);
        }
        
        public System.Threading.Tasks.Task<DocTemplateInfoBase> DocTemplate_CreateOrGetAsync(string documentItemUri, bool returnTemplate, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_CreateOrGetAsync(documentItemUri, returnTemplate, pluginVersionForOldStyleTemplates);
        }
        
        public DocTemplate DocTemplate_Get(string templateId, string documentItemUri, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_Get(templateId, documentItemUri, pluginVersionForOldStyleTemplates);
        }
        
        public System.Threading.Tasks.Task<DocTemplate> DocTemplate_GetAsync(string templateId, string documentItemUri, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_GetAsync(templateId, documentItemUri, pluginVersionForOldStyleTemplates);
        }
        
        public System.Collections.Generic.List<DocTemplate> DocTemplate_Find(DocTemplateFilter searchFilter, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_Find(searchFilter, pluginVersionForOldStyleTemplates);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<DocTemplate>> DocTemplate_FindAsync(DocTemplateFilter searchFilter, string pluginVersionForOldStyleTemplates) {
            return base.Channel.DocTemplate_FindAsync(searchFilter, pluginVersionForOldStyleTemplates);
        }
        
        public DocTemplateInfoBase DocTemplate_Update(DocTemplate template, bool returnTemplate) {
            return base.Channel.DocTemplate_Update(template, returnTemplate);
        }
        
        public System.Threading.Tasks.Task<DocTemplateInfoBase> DocTemplate_UpdateAsync(DocTemplate template, bool returnTemplate) {
            return base.Channel.DocTemplate_UpdateAsync(template, returnTemplate);
        }
        
        public DocTemplateChanges DocTemplate_Delete(string templateId) {
            return base.Channel.DocTemplate_Delete(templateId);
        }
        
        public System.Threading.Tasks.Task<DocTemplateChanges> DocTemplate_DeleteAsync(string templateId) {
            return base.Channel.DocTemplate_DeleteAsync(templateId);
        }
        
        public CreateDocumentResponse DocTemplate_CreateDocument(CreateDocumentRequest request) {
            return base.Channel.DocTemplate_CreateDocument(request);
        }
        
        public System.Threading.Tasks.Task<CreateDocumentResponse> DocTemplate_CreateDocumentAsync(CreateDocumentRequest request) {
            return base.Channel.DocTemplate_CreateDocumentAsync(request);
        }
        
        public ReplacePlaceholdersResponse DocTemplate_ReplacePlaceholders(ReplacePlaceholderRequest request) {
            return base.Channel.DocTemplate_ReplacePlaceholders(request);
        }
        
        public System.Threading.Tasks.Task<ReplacePlaceholdersResponse> DocTemplate_ReplacePlaceholdersAsync(ReplacePlaceholderRequest request) {
            return base.Channel.DocTemplate_ReplacePlaceholdersAsync(request);
        }
        
        public ReplaceDocumentNameResponse DocTemplate_ReplaceDocumentName(string value, ReplacePlaceholderRequest request) {
            return base.Channel.DocTemplate_ReplaceDocumentName(value, request);
        }
        
        public System.Threading.Tasks.Task<ReplaceDocumentNameResponse> DocTemplate_ReplaceDocumentNameAsync(string value, ReplacePlaceholderRequest request) {
            return base.Channel.DocTemplate_ReplaceDocumentNameAsync(value, request);
        }
        
        public BuildTokenResult BuildToken(int otherUserId, bool includeReminders, int seachFormId, string searchCommonName, bool searchLoadItems, System.Nullable<System.DateTime> from, System.Nullable<System.DateTime> to, System.Collections.Generic.Dictionary<string, object> searchFields, SearchQuery seachQuery) {
            return base.Channel.BuildToken(otherUserId, includeReminders, seachFormId, searchCommonName, searchLoadItems, from, to, searchFields, seachQuery);
        }
        
        public System.Threading.Tasks.Task<BuildTokenResult> BuildTokenAsync(int otherUserId, bool includeReminders, int seachFormId, string searchCommonName, bool searchLoadItems, System.Nullable<System.DateTime> from, System.Nullable<System.DateTime> to, System.Collections.Generic.Dictionary<string, object> searchFields, SearchQuery seachQuery) {
            return base.Channel.BuildTokenAsync(otherUserId, includeReminders, seachFormId, searchCommonName, searchLoadItems, from, to, searchFields, seachQuery);
        }
        
        public NameUnique ValidateElementNameForCreate(string webDavName, string parentElementItemUri, int elementFormatId) {
            return base.Channel.ValidateElementNameForCreate(webDavName, parentElementItemUri, elementFormatId);
        }
        
        public System.Threading.Tasks.Task<NameUnique> ValidateElementNameForCreateAsync(string webDavName, string parentElementItemUri, int elementFormatId) {
            return base.Channel.ValidateElementNameForCreateAsync(webDavName, parentElementItemUri, elementFormatId);
        }
        
        public NameUnique ValidateDocumentNameForCreate(string webDavName, string parentElementItemUri) {
            return base.Channel.ValidateDocumentNameForCreate(webDavName, parentElementItemUri);
        }
        
        public System.Threading.Tasks.Task<NameUnique> ValidateDocumentNameForCreateAsync(string webDavName, string parentElementItemUri) {
            return base.Channel.ValidateDocumentNameForCreateAsync(webDavName, parentElementItemUri);
        }
        
        public NameUnique ValidateElementNameForUpdate(string newWebDavName, string elementItemUri) {
            return base.Channel.ValidateElementNameForUpdate(newWebDavName, elementItemUri);
        }
        
        public System.Threading.Tasks.Task<NameUnique> ValidateElementNameForUpdateAsync(string newWebDavName, string elementItemUri) {
            return base.Channel.ValidateElementNameForUpdateAsync(newWebDavName, elementItemUri);
        }
        
        public NameUnique ValidateDocumentNameForUpdate(string newWebDavName, string documentItemUri) {
            return base.Channel.ValidateDocumentNameForUpdate(newWebDavName, documentItemUri);
        }
        
        public System.Threading.Tasks.Task<NameUnique> ValidateDocumentNameForUpdateAsync(string newWebDavName, string documentItemUri) {
            return base.Channel.ValidateDocumentNameForUpdateAsync(newWebDavName, documentItemUri);
        }
        
        public NameUnique HierarchyShareIsNameUnique(string textUri, string webDavName) {
            return base.Channel.HierarchyShareIsNameUnique(textUri, webDavName);
        }
        
        public System.Threading.Tasks.Task<NameUnique> HierarchyShareIsNameUniqueAsync(string textUri, string webDavName) {
            return base.Channel.HierarchyShareIsNameUniqueAsync(textUri, webDavName);
        }
        
        public ReloadResult ReloadArchives(System.Nullable<System.Guid> id) {
            return base.Channel.ReloadArchives(id);
        }
        
        public System.Threading.Tasks.Task<ReloadResult> ReloadArchivesAsync(System.Nullable<System.Guid> id) {
            return base.Channel.ReloadArchivesAsync(id);
        }
        
        public System.Collections.Generic.List<PurgeRequest> PurgeJob_ListRequests(bool excludeNumberOfItems) {
            return base.Channel.PurgeJob_ListRequests(excludeNumberOfItems);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<PurgeRequest>> PurgeJob_ListRequestsAsync(bool excludeNumberOfItems) {
            return base.Channel.PurgeJob_ListRequestsAsync(excludeNumberOfItems);
        }
        
        public PurgeRequest PurgeJob_GetRequest(string requestId, bool excludeNumberOfItems) {
            return base.Channel.PurgeJob_GetRequest(requestId, excludeNumberOfItems);
        }
        
        public System.Threading.Tasks.Task<PurgeRequest> PurgeJob_GetRequestAsync(string requestId, bool excludeNumberOfItems) {
            return base.Channel.PurgeJob_GetRequestAsync(requestId, excludeNumberOfItems);
        }
        
        public void PurgeJob_ChangeRequest(PurgeRequest change) {
            base.Channel.PurgeJob_ChangeRequest(change);
        }
        
        public System.Threading.Tasks.Task PurgeJob_ChangeRequestAsync(PurgeRequest change) {
            return base.Channel.PurgeJob_ChangeRequestAsync(change);
        }
        
        public void PurgeJob_Delete(string requestId) {
            base.Channel.PurgeJob_Delete(requestId);
        }
        
        public System.Threading.Tasks.Task PurgeJob_DeleteAsync(string requestId) {
            return base.Channel.PurgeJob_DeleteAsync(requestId);
        }
        
        public System.Collections.Generic.List<PurgeRequestItems> PurgeJob_ListItems(PurgeJob_ListRequest listRequest) {
            return base.Channel.PurgeJob_ListItems(listRequest);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<PurgeRequestItems>> PurgeJob_ListItemsAsync(PurgeJob_ListRequest listRequest) {
            return base.Channel.PurgeJob_ListItemsAsync(listRequest);
        }
        
        public int PurgeJob_GetItemsCount(PurgeJob_ListRequest request) {
            return base.Channel.PurgeJob_GetItemsCount(request);
        }
        
        public System.Threading.Tasks.Task<int> PurgeJob_GetItemsCountAsync(PurgeJob_ListRequest request) {
            return base.Channel.PurgeJob_GetItemsCountAsync(request);
        }
        
        public string PurgeJob_CreateRequest(string optionalPurgeId, string name, string description, string workOrderItemUri, string auditLocationItemUri, bool isRecurisve, int priority) {
            return base.Channel.PurgeJob_CreateRequest(optionalPurgeId, name, description, workOrderItemUri, auditLocationItemUri, isRecurisve, priority);
        }
        
        public System.Threading.Tasks.Task<string> PurgeJob_CreateRequestAsync(string optionalPurgeId, string name, string description, string workOrderItemUri, string auditLocationItemUri, bool isRecurisve, int priority) {
            return base.Channel.PurgeJob_CreateRequestAsync(optionalPurgeId, name, description, workOrderItemUri, auditLocationItemUri, isRecurisve, priority);
        }
        
        public void PurgeJob_AddItemsToRequest(string requestId, System.Collections.Generic.List<string> uris) {
            base.Channel.PurgeJob_AddItemsToRequest(requestId, uris);
        }
        
        public System.Threading.Tasks.Task PurgeJob_AddItemsToRequestAsync(string requestId, System.Collections.Generic.List<string> uris) {
            return base.Channel.PurgeJob_AddItemsToRequestAsync(requestId, uris);
        }
        
        public SearchResult SearchFreeText(SearchQuery query) {
            return base.Channel.SearchFreeText(query);
        }
        
        public System.Threading.Tasks.Task<SearchResult> SearchFreeTextAsync(SearchQuery query) {
            return base.Channel.SearchFreeTextAsync(query);
        }
        
        public SearchResultCustom SearchFreeTextCustom(SearchQuery query, System.Collections.Generic.List<string> names) {
            return base.Channel.SearchFreeTextCustom(query, names);
        }
        
        public System.Threading.Tasks.Task<SearchResultCustom> SearchFreeTextCustomAsync(SearchQuery query, System.Collections.Generic.List<string> names) {
            return base.Channel.SearchFreeTextCustomAsync(query, names);
        }
        
        public System.Collections.Generic.List<SearchResultFormat> SearchFreeTextFormats(SearchQuery query) {
            return base.Channel.SearchFreeTextFormats(query);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SearchResultFormat>> SearchFreeTextFormatsAsync(SearchQuery query) {
            return base.Channel.SearchFreeTextFormatsAsync(query);
        }
        
        public System.Collections.Generic.List<ResultBuckets> SearchTermsAggregation(SearchQuery query, System.Collections.Generic.List<NamedField> fields) {
            return base.Channel.SearchTermsAggregation(query, fields);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ResultBuckets>> SearchTermsAggregationAsync(SearchQuery query, System.Collections.Generic.List<NamedField> fields) {
            return base.Channel.SearchTermsAggregationAsync(query, fields);
        }
        
        public System.Collections.Generic.List<TreeItem> SearchFreeTextLevel(SearchQuery query, int level) {
            return base.Channel.SearchFreeTextLevel(query, level);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> SearchFreeTextLevelAsync(SearchQuery query, int level) {
            return base.Channel.SearchFreeTextLevelAsync(query, level);
        }
        
        public int SearchRequestReIndex(bool clearFulltextTables, System.Collections.Generic.List<int> hierarchyIds) {
            return base.Channel.SearchRequestReIndex(clearFulltextTables, hierarchyIds);
        }
        
        public System.Threading.Tasks.Task<int> SearchRequestReIndexAsync(bool clearFulltextTables, System.Collections.Generic.List<int> hierarchyIds) {
            return base.Channel.SearchRequestReIndexAsync(clearFulltextTables, hierarchyIds);
        }
        
        public bool ClearBasket() {
            return base.Channel.ClearBasket();
        }
        
        public System.Threading.Tasks.Task<bool> ClearBasketAsync() {
            return base.Channel.ClearBasketAsync();
        }
        
        public System.Collections.Generic.List<RecentHierarchyItem> GetRecentFoldersWithLinks() {
            return base.Channel.GetRecentFoldersWithLinks();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<RecentHierarchyItem>> GetRecentFoldersWithLinksAsync() {
            return base.Channel.GetRecentFoldersWithLinksAsync();
        }
        
        public System.Collections.Generic.List<MailBoxDocument> GetMailBoxDocuments(string itemUri) {
            return base.Channel.GetMailBoxDocuments(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<MailBoxDocument>> GetMailBoxDocumentsAsync(string itemUri) {
            return base.Channel.GetMailBoxDocumentsAsync(itemUri);
        }
        
        public MailBoxDocument GetMailBoxDocument(string itemUri) {
            return base.Channel.GetMailBoxDocument(itemUri);
        }
        
        public System.Threading.Tasks.Task<MailBoxDocument> GetMailBoxDocumentAsync(string itemUri) {
            return base.Channel.GetMailBoxDocumentAsync(itemUri);
        }
        
        public string CheckMySite() {
            return base.Channel.CheckMySite();
        }
        
        public System.Threading.Tasks.Task<string> CheckMySiteAsync() {
            return base.Channel.CheckMySiteAsync();
        }
        
        public System.Collections.Generic.List<string> ListAdministrableSites() {
            return base.Channel.ListAdministrableSites();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> ListAdministrableSitesAsync() {
            return base.Channel.ListAdministrableSitesAsync();
        }
        
        public DocumentLockInfos DocumentListLocksWithLinks() {
            return base.Channel.DocumentListLocksWithLinks();
        }
        
        public System.Threading.Tasks.Task<DocumentLockInfos> DocumentListLocksWithLinksAsync() {
            return base.Channel.DocumentListLocksWithLinksAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetRelatedDocuments(string hash) {
            return base.Channel.GetRelatedDocuments(hash);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetRelatedDocumentsAsync(string hash) {
            return base.Channel.GetRelatedDocumentsAsync(hash);
        }
        
        public string GetWebDavHttpPath(string itemUri) {
            return base.Channel.GetWebDavHttpPath(itemUri);
        }
        
        public System.Threading.Tasks.Task<string> GetWebDavHttpPathAsync(string itemUri) {
            return base.Channel.GetWebDavHttpPathAsync(itemUri);
        }
        
        public string GetWebDavUNCPath(string itemUri) {
            return base.Channel.GetWebDavUNCPath(itemUri);
        }
        
        public System.Threading.Tasks.Task<string> GetWebDavUNCPathAsync(string itemUri) {
            return base.Channel.GetWebDavUNCPathAsync(itemUri);
        }
        
        public System.Collections.Generic.List<NameValue> Attribute_GetAll(string itemUri) {
            return base.Channel.Attribute_GetAll(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<NameValue>> Attribute_GetAllAsync(string itemUri) {
            return base.Channel.Attribute_GetAllAsync(itemUri);
        }
        
        public System.Collections.Generic.List<NameValue> Attribute_GetMultiple(string itemUri, System.Collections.Generic.List<string> names) {
            return base.Channel.Attribute_GetMultiple(itemUri, names);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<NameValue>> Attribute_GetMultipleAsync(string itemUri, System.Collections.Generic.List<string> names) {
            return base.Channel.Attribute_GetMultipleAsync(itemUri, names);
        }
        
        public NameValue Attribute_GetSpecific(string itemUri, string name) {
            return base.Channel.Attribute_GetSpecific(itemUri, name);
        }
        
        public System.Threading.Tasks.Task<NameValue> Attribute_GetSpecificAsync(string itemUri, string name) {
            return base.Channel.Attribute_GetSpecificAsync(itemUri, name);
        }
        
        public bool Attribute_SetMultiple(string itemUri, System.Collections.Generic.List<NameValue> nameValues) {
            return base.Channel.Attribute_SetMultiple(itemUri, nameValues);
        }
        
        public System.Threading.Tasks.Task<bool> Attribute_SetMultipleAsync(string itemUri, System.Collections.Generic.List<NameValue> nameValues) {
            return base.Channel.Attribute_SetMultipleAsync(itemUri, nameValues);
        }
        
        public bool Attribute_SetSpecific(string itemUri, NameValue nameValue) {
            return base.Channel.Attribute_SetSpecific(itemUri, nameValue);
        }
        
        public System.Threading.Tasks.Task<bool> Attribute_SetSpecificAsync(string itemUri, NameValue nameValue) {
            return base.Channel.Attribute_SetSpecificAsync(itemUri, nameValue);
        }
        
        public System.Collections.Generic.List<NameValueType> Attribute_GetAllType(string itemUri) {
            return base.Channel.Attribute_GetAllType(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<NameValueType>> Attribute_GetAllTypeAsync(string itemUri) {
            return base.Channel.Attribute_GetAllTypeAsync(itemUri);
        }
        
        public System.Collections.Generic.List<NameValueType> Attribute_GetMultipleType(string itemUri, System.Collections.Generic.List<string> names) {
            return base.Channel.Attribute_GetMultipleType(itemUri, names);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<NameValueType>> Attribute_GetMultipleTypeAsync(string itemUri, System.Collections.Generic.List<string> names) {
            return base.Channel.Attribute_GetMultipleTypeAsync(itemUri, names);
        }
        
        public NameValueType Attribute_GetSpecificType(string itemUri, string name) {
            return base.Channel.Attribute_GetSpecificType(itemUri, name);
        }
        
        public System.Threading.Tasks.Task<NameValueType> Attribute_GetSpecificTypeAsync(string itemUri, string name) {
            return base.Channel.Attribute_GetSpecificTypeAsync(itemUri, name);
        }
        
        public bool Attribute_SetMultipleType(string itemUri, System.Collections.Generic.List<NameValueType> nameValues) {
            return base.Channel.Attribute_SetMultipleType(itemUri, nameValues);
        }
        
        public System.Threading.Tasks.Task<bool> Attribute_SetMultipleTypeAsync(string itemUri, System.Collections.Generic.List<NameValueType> nameValues) {
            return base.Channel.Attribute_SetMultipleTypeAsync(itemUri, nameValues);
        }
        
        public bool Attribute_SetSpecificType(string itemUri, NameValueType nameValue) {
            return base.Channel.Attribute_SetSpecificType(itemUri, nameValue);
        }
        
        public System.Threading.Tasks.Task<bool> Attribute_SetSpecificTypeAsync(string itemUri, NameValueType nameValue) {
            return base.Channel.Attribute_SetSpecificTypeAsync(itemUri, nameValue);
        }
        
        public System.Collections.Generic.List<WorkflowTask> Workflow_GetUserTasks() {
            return base.Channel.Workflow_GetUserTasks();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<WorkflowTask>> Workflow_GetUserTasksAsync() {
            return base.Channel.Workflow_GetUserTasksAsync();
        }
        
        public System.Collections.Generic.List<Workflow> Workflow_GetUserWorkflows() {
            return base.Channel.Workflow_GetUserWorkflows();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Workflow>> Workflow_GetUserWorkflowsAsync() {
            return base.Channel.Workflow_GetUserWorkflowsAsync();
        }
        
        public System.Collections.Generic.List<string> Workflow_ListWebServiceStarts() {
            return base.Channel.Workflow_ListWebServiceStarts();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> Workflow_ListWebServiceStartsAsync() {
            return base.Channel.Workflow_ListWebServiceStartsAsync();
        }
        
        public bool Workflow_VisibleForUser() {
            return base.Channel.Workflow_VisibleForUser();
        }
        
        public System.Threading.Tasks.Task<bool> Workflow_VisibleForUserAsync() {
            return base.Channel.Workflow_VisibleForUserAsync();
        }
        
        public string Workflow_CreateOrUpdateReport(string reportItemUri, System.Collections.Generic.List<string> documentsInWFCaseItemUris, string reportDisplayName, string reportFilePath, bool hidden) {
            return base.Channel.Workflow_CreateOrUpdateReport(reportItemUri, documentsInWFCaseItemUris, reportDisplayName, reportFilePath, hidden);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_CreateOrUpdateReportAsync(string reportItemUri, System.Collections.Generic.List<string> documentsInWFCaseItemUris, string reportDisplayName, string reportFilePath, bool hidden) {
            return base.Channel.Workflow_CreateOrUpdateReportAsync(reportItemUri, documentsInWFCaseItemUris, reportDisplayName, reportFilePath, hidden);
        }
        
        public string Workflow_StartNew(string wfName, string startUser, System.Collections.Generic.List<string> itemUris, System.Collections.Generic.List<NameValue> properties, string extendedProperties) {
            return base.Channel.Workflow_StartNew(wfName, startUser, itemUris, properties, extendedProperties);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_StartNewAsync(string wfName, string startUser, System.Collections.Generic.List<string> itemUris, System.Collections.Generic.List<NameValue> properties, string extendedProperties) {
            return base.Channel.Workflow_StartNewAsync(wfName, startUser, itemUris, properties, extendedProperties);
        }
        
        public System.Collections.Generic.List<WFDocument> Workflow_GetDocuments(System.Collections.Generic.List<string> itemUris, string userName, string ipAddress) {
            return base.Channel.Workflow_GetDocuments(itemUris, userName, ipAddress);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<WFDocument>> Workflow_GetDocumentsAsync(System.Collections.Generic.List<string> itemUris, string userName, string ipAddress) {
            return base.Channel.Workflow_GetDocumentsAsync(itemUris, userName, ipAddress);
        }
        
        public string Workflow_CreateOrUpdateDocument(string folderItemUri, string documentDisplayName, string documentFilePath, string impersonationUser) {
            return base.Channel.Workflow_CreateOrUpdateDocument(folderItemUri, documentDisplayName, documentFilePath, impersonationUser);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_CreateOrUpdateDocumentAsync(string folderItemUri, string documentDisplayName, string documentFilePath, string impersonationUser) {
            return base.Channel.Workflow_CreateOrUpdateDocumentAsync(folderItemUri, documentDisplayName, documentFilePath, impersonationUser);
        }
        
        public string Workflow_UploadFile(string uploadId, byte[] data) {
            return base.Channel.Workflow_UploadFile(uploadId, data);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_UploadFileAsync(string uploadId, byte[] data) {
            return base.Channel.Workflow_UploadFileAsync(uploadId, data);
        }
        
        public void Workflow_AddCaseId(System.Collections.Generic.List<string> itemUris, int caseId, string caseName) {
            base.Channel.Workflow_AddCaseId(itemUris, caseId, caseName);
        }
        
        public System.Threading.Tasks.Task Workflow_AddCaseIdAsync(System.Collections.Generic.List<string> itemUris, int caseId, string caseName) {
            return base.Channel.Workflow_AddCaseIdAsync(itemUris, caseId, caseName);
        }
        
        public void Workflow_ClearCaseId(System.Collections.Generic.List<string> itemUris, int caseId) {
            base.Channel.Workflow_ClearCaseId(itemUris, caseId);
        }
        
        public System.Threading.Tasks.Task Workflow_ClearCaseIdAsync(System.Collections.Generic.List<string> itemUris, int caseId) {
            return base.Channel.Workflow_ClearCaseIdAsync(itemUris, caseId);
        }
        
        public void Workflow_DeleteDocuments(System.Collections.Generic.List<string> itemUris) {
            base.Channel.Workflow_DeleteDocuments(itemUris);
        }
        
        public System.Threading.Tasks.Task Workflow_DeleteDocumentsAsync(System.Collections.Generic.List<string> itemUris) {
            return base.Channel.Workflow_DeleteDocumentsAsync(itemUris);
        }
        
        public string Workflow_ShareFolder(string itemUri, string shareName, System.DateTime shareUntil, bool shareForever, System.Collections.Generic.Dictionary<int, ElementAllowedActions> userPermissions, System.Collections.Generic.Dictionary<int, ElementAllowedActions> groupPermissions, bool makeShareNameUnique, bool disableMailNotification) {
            return base.Channel.Workflow_ShareFolder(itemUri, shareName, shareUntil, shareForever, userPermissions, groupPermissions, makeShareNameUnique, disableMailNotification);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_ShareFolderAsync(string itemUri, string shareName, System.DateTime shareUntil, bool shareForever, System.Collections.Generic.Dictionary<int, ElementAllowedActions> userPermissions, System.Collections.Generic.Dictionary<int, ElementAllowedActions> groupPermissions, bool makeShareNameUnique, bool disableMailNotification) {
            return base.Channel.Workflow_ShareFolderAsync(itemUri, shareName, shareUntil, shareForever, userPermissions, groupPermissions, makeShareNameUnique, disableMailNotification);
        }
        
        public string Workflow_ShareDocument(string itemUri, string shareName, System.DateTime shareUntil, bool shareForever, System.Collections.Generic.Dictionary<int, DocumentAllowedActions> userPermissions, System.Collections.Generic.Dictionary<int, DocumentAllowedActions> groupPermissions, bool makeShareNameUnique, bool disableMailNotification) {
            return base.Channel.Workflow_ShareDocument(itemUri, shareName, shareUntil, shareForever, userPermissions, groupPermissions, makeShareNameUnique, disableMailNotification);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_ShareDocumentAsync(string itemUri, string shareName, System.DateTime shareUntil, bool shareForever, System.Collections.Generic.Dictionary<int, DocumentAllowedActions> userPermissions, System.Collections.Generic.Dictionary<int, DocumentAllowedActions> groupPermissions, bool makeShareNameUnique, bool disableMailNotification) {
            return base.Channel.Workflow_ShareDocumentAsync(itemUri, shareName, shareUntil, shareForever, userPermissions, groupPermissions, makeShareNameUnique, disableMailNotification);
        }
        
        public bool Workflow_ShareRemove(string itemUri) {
            return base.Channel.Workflow_ShareRemove(itemUri);
        }
        
        public System.Threading.Tasks.Task<bool> Workflow_ShareRemoveAsync(string itemUri) {
            return base.Channel.Workflow_ShareRemoveAsync(itemUri);
        }
        
        public string Workflow_MoveDocument(string sourceDocumentItemUri, string targetFolderItemUri, System.Collections.Generic.List<NameValueType> nameValues) {
            return base.Channel.Workflow_MoveDocument(sourceDocumentItemUri, targetFolderItemUri, nameValues);
        }
        
        public System.Threading.Tasks.Task<string> Workflow_MoveDocumentAsync(string sourceDocumentItemUri, string targetFolderItemUri, System.Collections.Generic.List<NameValueType> nameValues) {
            return base.Channel.Workflow_MoveDocumentAsync(sourceDocumentItemUri, targetFolderItemUri, nameValues);
        }
        
        public int JobQueue_Add(string jobType, string itemUri, byte[] settings) {
            return base.Channel.JobQueue_Add(jobType, itemUri, settings);
        }
        
        public System.Threading.Tasks.Task<int> JobQueue_AddAsync(string jobType, string itemUri, byte[] settings) {
            return base.Channel.JobQueue_AddAsync(jobType, itemUri, settings);
        }
        
        public System.Collections.Generic.List<cyroRelJob> JobQueue_FindJob(string jobType, string itemUri) {
            return base.Channel.JobQueue_FindJob(jobType, itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<cyroRelJob>> JobQueue_FindJobAsync(string jobType, string itemUri) {
            return base.Channel.JobQueue_FindJobAsync(jobType, itemUri);
        }
        
        public cyroRelJob JobQueue_FindJobLatest(string jobType, string itemUri) {
            return base.Channel.JobQueue_FindJobLatest(jobType, itemUri);
        }
        
        public System.Threading.Tasks.Task<cyroRelJob> JobQueue_FindJobLatestAsync(string jobType, string itemUri) {
            return base.Channel.JobQueue_FindJobLatestAsync(jobType, itemUri);
        }
        
        public cyroRelJob JobQueue_GetJob(int jobId) {
            return base.Channel.JobQueue_GetJob(jobId);
        }
        
        public System.Threading.Tasks.Task<cyroRelJob> JobQueue_GetJobAsync(int jobId) {
            return base.Channel.JobQueue_GetJobAsync(jobId);
        }
        
        public bool UserGroup_IsUserInGroup(int userId, int groupId) {
            return base.Channel.UserGroup_IsUserInGroup(userId, groupId);
        }
        
        public System.Threading.Tasks.Task<bool> UserGroup_IsUserInGroupAsync(int userId, int groupId) {
            return base.Channel.UserGroup_IsUserInGroupAsync(userId, groupId);
        }
        
        public UnifyUser User_AddExternal(string itemUri, string email, string name) {
            return base.Channel.User_AddExternal(itemUri, email, name);
        }
        
        public System.Threading.Tasks.Task<UnifyUser> User_AddExternalAsync(string itemUri, string email, string name) {
            return base.Channel.User_AddExternalAsync(itemUri, email, name);
        }
        
        public Setting Setting_Get(string name, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_Get(name, hierarchyId, siteId, formatId, itemUri);
        }
        
        public System.Threading.Tasks.Task<Setting> Setting_GetAsync(string name, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_GetAsync(name, hierarchyId, siteId, formatId, itemUri);
        }
        
        public string Setting_GetValue(string name, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_GetValue(name, hierarchyId, siteId, formatId, itemUri);
        }
        
        public System.Threading.Tasks.Task<string> Setting_GetValueAsync(string name, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_GetValueAsync(name, hierarchyId, siteId, formatId, itemUri);
        }
        
        public Setting Setting_GetExact(string name, int tenantId, int hierarchyId, int siteId, int userId, int formatId, string itemUri) {
            return base.Channel.Setting_GetExact(name, tenantId, hierarchyId, siteId, userId, formatId, itemUri);
        }
        
        public System.Threading.Tasks.Task<Setting> Setting_GetExactAsync(string name, int tenantId, int hierarchyId, int siteId, int userId, int formatId, string itemUri) {
            return base.Channel.Setting_GetExactAsync(name, tenantId, hierarchyId, siteId, userId, formatId, itemUri);
        }
        
        public System.Collections.Generic.Dictionary<string, string> Setting_GetValues(System.Collections.Generic.List<string> names, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_GetValues(names, hierarchyId, siteId, formatId, itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, string>> Setting_GetValuesAsync(System.Collections.Generic.List<string> names, int hierarchyId, int siteId, int formatId, string itemUri) {
            return base.Channel.Setting_GetValuesAsync(names, hierarchyId, siteId, formatId, itemUri);
        }
        
        public System.Collections.Generic.List<CascadingSetting> Setting_GetAllSettings(System.Collections.Generic.List<string> names, SettingsLevel maxLevel, int hierarchyId, int siteId, int formatId, string itemUri, System.Nullable<int> overrideUserId, System.Nullable<int> overrideTenantId, bool exactFolderMatch) {
            return base.Channel.Setting_GetAllSettings(names, maxLevel, hierarchyId, siteId, formatId, itemUri, overrideUserId, overrideTenantId, exactFolderMatch);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<CascadingSetting>> Setting_GetAllSettingsAsync(System.Collections.Generic.List<string> names, SettingsLevel maxLevel, int hierarchyId, int siteId, int formatId, string itemUri, System.Nullable<int> overrideUserId, System.Nullable<int> overrideTenantId, bool exactFolderMatch) {
            return base.Channel.Setting_GetAllSettingsAsync(names, maxLevel, hierarchyId, siteId, formatId, itemUri, overrideUserId, overrideTenantId, exactFolderMatch);
        }
        
        public int Setting_Set(Setting setting) {
            return base.Channel.Setting_Set(setting);
        }
        
        public System.Threading.Tasks.Task<int> Setting_SetAsync(Setting setting) {
            return base.Channel.Setting_SetAsync(setting);
        }
        
        public void Setting_DeleteById(int id) {
            base.Channel.Setting_DeleteById(id);
        }
        
        public System.Threading.Tasks.Task Setting_DeleteByIdAsync(int id) {
            return base.Channel.Setting_DeleteByIdAsync(id);
        }
        
        public void Setting_DeleteByName(string name, SettingsLevel level, int tenantId, int hierarchyId, int siteId, int formatid, int userId, string itemUri) {
            base.Channel.Setting_DeleteByName(name, level, tenantId, hierarchyId, siteId, formatid, userId, itemUri);
        }
        
        public System.Threading.Tasks.Task Setting_DeleteByNameAsync(string name, SettingsLevel level, int tenantId, int hierarchyId, int siteId, int formatid, int userId, string itemUri) {
            return base.Channel.Setting_DeleteByNameAsync(name, level, tenantId, hierarchyId, siteId, formatid, userId, itemUri);
        }
        
        public void Setting_DeleteExact(string name, SettingsLevel level, int tenantId, int hierarchyId, int siteId, int formatid, int userId, string itemUri) {
            base.Channel.Setting_DeleteExact(name, level, tenantId, hierarchyId, siteId, formatid, userId, itemUri);
        }
        
        public System.Threading.Tasks.Task Setting_DeleteExactAsync(string name, SettingsLevel level, int tenantId, int hierarchyId, int siteId, int formatid, int userId, string itemUri) {
            return base.Channel.Setting_DeleteExactAsync(name, level, tenantId, hierarchyId, siteId, formatid, userId, itemUri);
        }
        
        public System.Collections.Generic.List<ItemLink> ItemLink_GetLinksFromSource(string itemUri, System.Nullable<ItemLinkType> itemType) {
            return base.Channel.ItemLink_GetLinksFromSource(itemUri, itemType);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ItemLink>> ItemLink_GetLinksFromSourceAsync(string itemUri, System.Nullable<ItemLinkType> itemType) {
            return base.Channel.ItemLink_GetLinksFromSourceAsync(itemUri, itemType);
        }
        
        public System.Collections.Generic.List<ItemLink> ItemLink_GetLinksToTarget(string itemUri, System.Nullable<ItemLinkType> itemType) {
            return base.Channel.ItemLink_GetLinksToTarget(itemUri, itemType);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ItemLink>> ItemLink_GetLinksToTargetAsync(string itemUri, System.Nullable<ItemLinkType> itemType) {
            return base.Channel.ItemLink_GetLinksToTargetAsync(itemUri, itemType);
        }
        
        public int ItemLink_Delete(string sourceItemUri, string targetItemUri, System.Nullable<ItemLinkType> linkType) {
            return base.Channel.ItemLink_Delete(sourceItemUri, targetItemUri, linkType);
        }
        
        public System.Threading.Tasks.Task<int> ItemLink_DeleteAsync(string sourceItemUri, string targetItemUri, System.Nullable<ItemLinkType> linkType) {
            return base.Channel.ItemLink_DeleteAsync(sourceItemUri, targetItemUri, linkType);
        }
        
        public int ItemLink_Create(string sourceItemUri, string targetItemUri, ItemLinkType linkType, string description) {
            return base.Channel.ItemLink_Create(sourceItemUri, targetItemUri, linkType, description);
        }
        
        public System.Threading.Tasks.Task<int> ItemLink_CreateAsync(string sourceItemUri, string targetItemUri, ItemLinkType linkType, string description) {
            return base.Channel.ItemLink_CreateAsync(sourceItemUri, targetItemUri, linkType, description);
        }
        
        public UserNote ItemNotes_Create(string itemUri, UserNote newUserNote) {
            return base.Channel.ItemNotes_Create(itemUri, newUserNote);
        }
        
        public System.Threading.Tasks.Task<UserNote> ItemNotes_CreateAsync(string itemUri, UserNote newUserNote) {
            return base.Channel.ItemNotes_CreateAsync(itemUri, newUserNote);
        }
        
        public System.Collections.Generic.List<UserNote> ItemNotes_Read(string itemUri, System.Nullable<int> comment_id, System.Nullable<int> pageSize, System.Nullable<int> pageNum) {
            return base.Channel.ItemNotes_Read(itemUri, comment_id, pageSize, pageNum);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<UserNote>> ItemNotes_ReadAsync(string itemUri, System.Nullable<int> comment_id, System.Nullable<int> pageSize, System.Nullable<int> pageNum) {
            return base.Channel.ItemNotes_ReadAsync(itemUri, comment_id, pageSize, pageNum);
        }
        
        public UserNote ItemNotes_Modify(string itemUri, UserNote toModifyUserNote) {
            return base.Channel.ItemNotes_Modify(itemUri, toModifyUserNote);
        }
        
        public System.Threading.Tasks.Task<UserNote> ItemNotes_ModifyAsync(string itemUri, UserNote toModifyUserNote) {
            return base.Channel.ItemNotes_ModifyAsync(itemUri, toModifyUserNote);
        }
        
        public bool ItemNotes_Delete(string itemUri, int comment_id) {
            return base.Channel.ItemNotes_Delete(itemUri, comment_id);
        }
        
        public System.Threading.Tasks.Task<bool> ItemNotes_DeleteAsync(string itemUri, int comment_id) {
            return base.Channel.ItemNotes_DeleteAsync(itemUri, comment_id);
        }
        
        public void ItemStatus_Update(string itemUri) {
            base.Channel.ItemStatus_Update(itemUri);
        }
        
        public System.Threading.Tasks.Task ItemStatus_UpdateAsync(string itemUri) {
            return base.Channel.ItemStatus_UpdateAsync(itemUri);
        }
        
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> ElementListGetPage(DocListPageRequest request, int elementFormatId) {
            return base.Channel.ElementListGetPage(request, elementFormatId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>> ElementListGetPageAsync(DocListPageRequest request, int elementFormatId) {
            return base.Channel.ElementListGetPageAsync(request, elementFormatId);
        }
        
        public int ElementListGetCount(object uri, System.Collections.Generic.List<DocListFilter> filter) {
            return base.Channel.ElementListGetCount(uri, filter);
        }
        
        public System.Threading.Tasks.Task<int> ElementListGetCountAsync(object uri, System.Collections.Generic.List<DocListFilter> filter) {
            return base.Channel.ElementListGetCountAsync(uri, filter);
        }
        
        public DocListSchema ElementListGetSchema(object uri, int elementFormatId, System.Collections.Generic.List<string> desiredProperties) {
            return base.Channel.ElementListGetSchema(uri, elementFormatId, desiredProperties);
        }
        
        public System.Threading.Tasks.Task<DocListSchema> ElementListGetSchemaAsync(object uri, int elementFormatId, System.Collections.Generic.List<string> desiredProperties) {
            return base.Channel.ElementListGetSchemaAsync(uri, elementFormatId, desiredProperties);
        }
        
        public int ElementListGetPositionForSelect(DocListPageRequest request, object selectUri) {
            return base.Channel.ElementListGetPositionForSelect(request, selectUri);
        }
        
        public System.Threading.Tasks.Task<int> ElementListGetPositionForSelectAsync(DocListPageRequest request, object selectUri) {
            return base.Channel.ElementListGetPositionForSelectAsync(request, selectUri);
        }
        
        public int ElementListGetPostionForJumpTo(DocListPageRequest request, NameValue nameValue) {
            return base.Channel.ElementListGetPostionForJumpTo(request, nameValue);
        }
        
        public System.Threading.Tasks.Task<int> ElementListGetPostionForJumpToAsync(DocListPageRequest request, NameValue nameValue) {
            return base.Channel.ElementListGetPostionForJumpToAsync(request, nameValue);
        }
        
        public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> DocListGetPageWithLinks(DocListPageRequest request) {
            return base.Channel.DocListGetPageWithLinks(request);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>> DocListGetPageWithLinksAsync(DocListPageRequest request) {
            return base.Channel.DocListGetPageWithLinksAsync(request);
        }
        
        public int DocListGetCount(object uri, System.Collections.Generic.List<DocListFilter> filter) {
            return base.Channel.DocListGetCount(uri, filter);
        }
        
        public System.Threading.Tasks.Task<int> DocListGetCountAsync(object uri, System.Collections.Generic.List<DocListFilter> filter) {
            return base.Channel.DocListGetCountAsync(uri, filter);
        }
        
        public DocListSchema DocListGetSchema(object uri, System.Collections.Generic.List<string> desiredProperties) {
            return base.Channel.DocListGetSchema(uri, desiredProperties);
        }
        
        public System.Threading.Tasks.Task<DocListSchema> DocListGetSchemaAsync(object uri, System.Collections.Generic.List<string> desiredProperties) {
            return base.Channel.DocListGetSchemaAsync(uri, desiredProperties);
        }
        
        public int DocListGetPositionForSelect(DocListPageRequest request, object selectUri) {
            return base.Channel.DocListGetPositionForSelect(request, selectUri);
        }
        
        public System.Threading.Tasks.Task<int> DocListGetPositionForSelectAsync(DocListPageRequest request, object selectUri) {
            return base.Channel.DocListGetPositionForSelectAsync(request, selectUri);
        }
        
        public int DocListGetPostionForJumpTo(DocListPageRequest request, NameValue nameValue) {
            return base.Channel.DocListGetPostionForJumpTo(request, nameValue);
        }
        
        public System.Threading.Tasks.Task<int> DocListGetPostionForJumpToAsync(DocListPageRequest request, NameValue nameValue) {
            return base.Channel.DocListGetPostionForJumpToAsync(request, nameValue);
        }
        
        public DocListSchema SearchGetSchema(SearchURI searchURI) {
            return base.Channel.SearchGetSchema(searchURI);
        }
        
        public System.Threading.Tasks.Task<DocListSchema> SearchGetSchemaAsync(SearchURI searchURI) {
            return base.Channel.SearchGetSchemaAsync(searchURI);
        }
        
        public void Layout_SaveAsDefault(Layout layout) {
            base.Channel.Layout_SaveAsDefault(layout);
        }
        
        public System.Threading.Tasks.Task Layout_SaveAsDefaultAsync(Layout layout) {
            return base.Channel.Layout_SaveAsDefaultAsync(layout);
        }
        
        public void Layout_SaveAsDefaultUser(Layout layout) {
            base.Channel.Layout_SaveAsDefaultUser(layout);
        }
        
        public System.Threading.Tasks.Task Layout_SaveAsDefaultUserAsync(Layout layout) {
            return base.Channel.Layout_SaveAsDefaultUserAsync(layout);
        }
        
        public void Layout_CreateOrUpdateUser(Layout layout) {
            base.Channel.Layout_CreateOrUpdateUser(layout);
        }
        
        public System.Threading.Tasks.Task Layout_CreateOrUpdateUserAsync(Layout layout) {
            return base.Channel.Layout_CreateOrUpdateUserAsync(layout);
        }
        
        public Layout Layout_GetForItemUri(string itemUri) {
            return base.Channel.Layout_GetForItemUri(itemUri);
        }
        
        public System.Threading.Tasks.Task<Layout> Layout_GetForItemUriAsync(string itemUri) {
            return base.Channel.Layout_GetForItemUriAsync(itemUri);
        }
        
        public void Layout_DeleteAllFormatId(int formatId) {
            base.Channel.Layout_DeleteAllFormatId(formatId);
        }
        
        public System.Threading.Tasks.Task Layout_DeleteAllFormatIdAsync(int formatId) {
            return base.Channel.Layout_DeleteAllFormatIdAsync(formatId);
        }
        
        public void Layout_DeleteAllUser() {
            base.Channel.Layout_DeleteAllUser();
        }
        
        public System.Threading.Tasks.Task Layout_DeleteAllUserAsync() {
            return base.Channel.Layout_DeleteAllUserAsync();
        }
        
        public string GlobalSite_Create(GlobalSite newSite) {
            return base.Channel.GlobalSite_Create(newSite);
        }
        
        public System.Threading.Tasks.Task<string> GlobalSite_CreateAsync(GlobalSite newSite) {
            return base.Channel.GlobalSite_CreateAsync(newSite);
        }
        
        public void GlobalSite_Modify(GlobalSite modifySite) {
            base.Channel.GlobalSite_Modify(modifySite);
        }
        
        public System.Threading.Tasks.Task GlobalSite_ModifyAsync(GlobalSite modifySite) {
            return base.Channel.GlobalSite_ModifyAsync(modifySite);
        }
        
        public GlobalSite GlobalSite_Get(string itemUri) {
            return base.Channel.GlobalSite_Get(itemUri);
        }
        
        public System.Threading.Tasks.Task<GlobalSite> GlobalSite_GetAsync(string itemUri) {
            return base.Channel.GlobalSite_GetAsync(itemUri);
        }
        
        public System.Collections.Generic.List<ItemRight> SecurityGetRights(string itemUri) {
            return base.Channel.SecurityGetRights(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ItemRight>> SecurityGetRightsAsync(string itemUri) {
            return base.Channel.SecurityGetRightsAsync(itemUri);
        }
        
        public void SecuritySetRights(string itemUri, System.Collections.Generic.List<ItemRight> rights, bool removeChildrenRights) {
            base.Channel.SecuritySetRights(itemUri, rights, removeChildrenRights);
        }
        
        public System.Threading.Tasks.Task SecuritySetRightsAsync(string itemUri, System.Collections.Generic.List<ItemRight> rights, bool removeChildrenRights) {
            return base.Channel.SecuritySetRightsAsync(itemUri, rights, removeChildrenRights);
        }
        
        public bool Ping() {
            return base.Channel.Ping();
        }
        
        public System.Threading.Tasks.Task<bool> PingAsync() {
            return base.Channel.PingAsync();
        }
        
        public string WhoAmI() {
            return base.Channel.WhoAmI();
        }
        
        public System.Threading.Tasks.Task<string> WhoAmIAsync() {
            return base.Channel.WhoAmIAsync();
        }
        
        public System.Collections.Generic.List<HierarchyInfoWCF> AdminGetAllHierarchies(System.Nullable<int> tenantId, System.Nullable<int> repositoryId) {
            return base.Channel.AdminGetAllHierarchies(tenantId, repositoryId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyInfoWCF>> AdminGetAllHierarchiesAsync(System.Nullable<int> tenantId, System.Nullable<int> repositoryId) {
            return base.Channel.AdminGetAllHierarchiesAsync(tenantId, repositoryId);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ServiceVersionCheckResponse Nornenia.SAP.UnifyWcfService.IUnifyWcf.ServiceVersionCheck(ServiceVersionCheckRequest request)
        {
            return base.Channel.ServiceVersionCheck(request);
        }
        
        public bool ServiceVersionCheck(ServiceVersion clientVersion, out ServiceVersion serverVersion) {
            Nornenia.SAP.UnifyWcfService.ServiceVersionCheckRequest inValue = new Nornenia.SAP.UnifyWcfService.ServiceVersionCheckRequest();
            inValue.clientVersion = clientVersion;
            Nornenia.SAP.UnifyWcfService.ServiceVersionCheckResponse retVal = ((Nornenia.SAP.UnifyWcfService.IUnifyWcf)(this)).ServiceVersionCheck(inValue);
            serverVersion = retVal.serverVersion;
            return retVal.ServiceVersionCheckResult;
        }
        
        public System.Threading.Tasks.Task<ServiceVersionCheckResponse> ServiceVersionCheckAsync(ServiceVersionCheckRequest request) {
            return base.Channel.ServiceVersionCheckAsync(request);
        }
        
        public InitProviderResult Bundle_InitProvider(bool slim) {
            return base.Channel.Bundle_InitProvider(slim);
        }
        
        public System.Threading.Tasks.Task<InitProviderResult> Bundle_InitProviderAsync(bool slim) {
            return base.Channel.Bundle_InitProviderAsync(slim);
        }
        
        public string GetBreadcrumb(string itemUri) {
            return base.Channel.GetBreadcrumb(itemUri);
        }
        
        public System.Threading.Tasks.Task<string> GetBreadcrumbAsync(string itemUri) {
            return base.Channel.GetBreadcrumbAsync(itemUri);
        }
        
        public System.Collections.Generic.List<BreadcrumbItem> GetBreadcrumbPath(string itemUri) {
            return base.Channel.GetBreadcrumbPath(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<BreadcrumbItem>> GetBreadcrumbPathAsync(string itemUri) {
            return base.Channel.GetBreadcrumbPathAsync(itemUri);
        }
        
        public ToolTipData GetToolTipData(string itemUri) {
            return base.Channel.GetToolTipData(itemUri);
        }
        
        public System.Threading.Tasks.Task<ToolTipData> GetToolTipDataAsync(string itemUri) {
            return base.Channel.GetToolTipDataAsync(itemUri);
        }
        
        public System.Collections.Generic.List<TreeItem> GetFolderItemsBySiteTypeWithLinks(HierarchySiteType siteType) {
            return base.Channel.GetFolderItemsBySiteTypeWithLinks(siteType);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetFolderItemsBySiteTypeWithLinksAsync(HierarchySiteType siteType) {
            return base.Channel.GetFolderItemsBySiteTypeWithLinksAsync(siteType);
        }
        
        public System.Collections.Generic.List<TreeItem> GetTreeItemChildsWithLinks(string itemUriOrLink) {
            return base.Channel.GetTreeItemChildsWithLinks(itemUriOrLink);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetTreeItemChildsWithLinksAsync(string itemUriOrLink) {
            return base.Channel.GetTreeItemChildsWithLinksAsync(itemUriOrLink);
        }
        
        public System.Collections.Generic.List<TreeItem> GetTreeItemsDownToItem(string itemUri) {
            return base.Channel.GetTreeItemsDownToItem(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetTreeItemsDownToItemAsync(string itemUri) {
            return base.Channel.GetTreeItemsDownToItemAsync(itemUri);
        }
        
        public System.Tuple<System.Collections.Generic.List<TreeItem>, HierarchyDocument> GetTreeItemsDownToItemWithDocument(string path) {
            return base.Channel.GetTreeItemsDownToItemWithDocument(path);
        }
        
        public System.Threading.Tasks.Task<System.Tuple<System.Collections.Generic.List<TreeItem>, HierarchyDocument>> GetTreeItemsDownToItemWithDocumentAsync(string path) {
            return base.Channel.GetTreeItemsDownToItemWithDocumentAsync(path);
        }
        
        public TreeItem GetTreeItemWithLinks(string itemUriOrLink) {
            return base.Channel.GetTreeItemWithLinks(itemUriOrLink);
        }
        
        public System.Threading.Tasks.Task<TreeItem> GetTreeItemWithLinksAsync(string itemUriOrLink) {
            return base.Channel.GetTreeItemWithLinksAsync(itemUriOrLink);
        }
        
        public void DeleteItemDependentObjects(string itemUri) {
            base.Channel.DeleteItemDependentObjects(itemUri);
        }
        
        public System.Threading.Tasks.Task DeleteItemDependentObjectsAsync(string itemUri) {
            return base.Channel.DeleteItemDependentObjectsAsync(itemUri);
        }
        
        public HierarchyElement GetHierarchyElement(string itemUri) {
            return base.Channel.GetHierarchyElement(itemUri);
        }
        
        public System.Threading.Tasks.Task<HierarchyElement> GetHierarchyElementAsync(string itemUri) {
            return base.Channel.GetHierarchyElementAsync(itemUri);
        }
        
        public System.Collections.Generic.List<HierarchyElement> GetHierarchyElementChildsWithLinks(string itemUriOrLink) {
            return base.Channel.GetHierarchyElementChildsWithLinks(itemUriOrLink);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyElement>> GetHierarchyElementChildsWithLinksAsync(string itemUriOrLink) {
            return base.Channel.GetHierarchyElementChildsWithLinksAsync(itemUriOrLink);
        }
        
        public System.Collections.Generic.List<HierarchyElement> GetHierarchyElementsBySiteTypeWithLinks(HierarchySiteType siteType) {
            return base.Channel.GetHierarchyElementsBySiteTypeWithLinks(siteType);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyElement>> GetHierarchyElementsBySiteTypeWithLinksAsync(HierarchySiteType siteType) {
            return base.Channel.GetHierarchyElementsBySiteTypeWithLinksAsync(siteType);
        }
        
        public System.Collections.Generic.List<SiteItem> ListHierarchyAreas(HierarchySiteType types) {
            return base.Channel.ListHierarchyAreas(types);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SiteItem>> ListHierarchyAreasAsync(HierarchySiteType types) {
            return base.Channel.ListHierarchyAreasAsync(types);
        }
        
        public System.Collections.Generic.List<HierarchyElement> GetRecycleBinElements() {
            return base.Channel.GetRecycleBinElements();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyElement>> GetRecycleBinElementsAsync() {
            return base.Channel.GetRecycleBinElementsAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetRecycleBinDocuments() {
            return base.Channel.GetRecycleBinDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetRecycleBinDocumentsAsync() {
            return base.Channel.GetRecycleBinDocumentsAsync();
        }
        
        public System.Collections.Generic.List<TreeItem> GetRecycleBinItems() {
            return base.Channel.GetRecycleBinItems();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetRecycleBinItemsAsync() {
            return base.Channel.GetRecycleBinItemsAsync();
        }
        
        public System.Collections.Generic.List<HierarchyElement> GetFavoriteElementsWithLinks() {
            return base.Channel.GetFavoriteElementsWithLinks();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyElement>> GetFavoriteElementsWithLinksAsync() {
            return base.Channel.GetFavoriteElementsWithLinksAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetFavoriteDocuments() {
            return base.Channel.GetFavoriteDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetFavoriteDocumentsAsync() {
            return base.Channel.GetFavoriteDocumentsAsync();
        }
        
        public System.Collections.Generic.List<TreeItem> GetFavoriteItemsWithLinks() {
            return base.Channel.GetFavoriteItemsWithLinks();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetFavoriteItemsWithLinksAsync() {
            return base.Channel.GetFavoriteItemsWithLinksAsync();
        }
        
        public System.Collections.Generic.List<string> GetFavoriteItemUris() {
            return base.Channel.GetFavoriteItemUris();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetFavoriteItemUrisAsync() {
            return base.Channel.GetFavoriteItemUrisAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetDocumentVersions(string documentItemUri) {
            return base.Channel.GetDocumentVersions(documentItemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetDocumentVersionsAsync(string documentItemUri) {
            return base.Channel.GetDocumentVersionsAsync(documentItemUri);
        }
        
        public HierarchyDocument GetDocument(string documentItemUri, bool returnDeleted) {
            return base.Channel.GetDocument(documentItemUri, returnDeleted);
        }
        
        public System.Threading.Tasks.Task<HierarchyDocument> GetDocumentAsync(string documentItemUri, bool returnDeleted) {
            return base.Channel.GetDocumentAsync(documentItemUri, returnDeleted);
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetMultipleDocuments(System.Collections.Generic.List<string> itemUris, bool returnDeleted) {
            return base.Channel.GetMultipleDocuments(itemUris, returnDeleted);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetMultipleDocumentsAsync(System.Collections.Generic.List<string> itemUris, bool returnDeleted) {
            return base.Channel.GetMultipleDocumentsAsync(itemUris, returnDeleted);
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetDocumentsWithLinks(string itemUri) {
            return base.Channel.GetDocumentsWithLinks(itemUri);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetDocumentsWithLinksAsync(string itemUri) {
            return base.Channel.GetDocumentsWithLinksAsync(itemUri);
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetDocumentsBySearchQuery(SearchQuery searchQuery) {
            return base.Channel.GetDocumentsBySearchQuery(searchQuery);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetDocumentsBySearchQueryAsync(SearchQuery searchQuery) {
            return base.Channel.GetDocumentsBySearchQueryAsync(searchQuery);
        }
        
        public System.Collections.Generic.List<ElementFormatInfo> ListElementFormatsHierarchy(ElementType type, int siteId, int hierarchyId) {
            return base.Channel.ListElementFormatsHierarchy(type, siteId, hierarchyId);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ElementFormatInfo>> ListElementFormatsHierarchyAsync(ElementType type, int siteId, int hierarchyId) {
            return base.Channel.ListElementFormatsHierarchyAsync(type, siteId, hierarchyId);
        }
        
        public System.Collections.Generic.List<ElementFormatInfoWithCount> ListElementFormatsForElement(HierarchyElement element, ElementType type, bool listAllElementTypes) {
            return base.Channel.ListElementFormatsForElement(element, type, listAllElementTypes);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ElementFormatInfoWithCount>> ListElementFormatsForElementAsync(HierarchyElement element, ElementType type, bool listAllElementTypes) {
            return base.Channel.ListElementFormatsForElementAsync(element, type, listAllElementTypes);
        }
        
        public ElementFormat GetElementFormat(int ownerFormatId) {
            return base.Channel.GetElementFormat(ownerFormatId);
        }
        
        public System.Threading.Tasks.Task<ElementFormat> GetElementFormatAsync(int ownerFormatId) {
            return base.Channel.GetElementFormatAsync(ownerFormatId);
        }
        
        public System.Collections.Generic.List<MailFieldViewSettings> GetMailFieldViewSettings() {
            return base.Channel.GetMailFieldViewSettings();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<MailFieldViewSettings>> GetMailFieldViewSettingsAsync() {
            return base.Channel.GetMailFieldViewSettingsAsync();
        }
        
        public ElementFormat GetElementFormatByItemUri(string itemURI) {
            return base.Channel.GetElementFormatByItemUri(itemURI);
        }
        
        public System.Threading.Tasks.Task<ElementFormat> GetElementFormatByItemUriAsync(string itemURI) {
            return base.Channel.GetElementFormatByItemUriAsync(itemURI);
        }
        
        public int CreateElementFormat(ElementFormat elementFormat) {
            return base.Channel.CreateElementFormat(elementFormat);
        }
        
        public System.Threading.Tasks.Task<int> CreateElementFormatAsync(ElementFormat elementFormat) {
            return base.Channel.CreateElementFormatAsync(elementFormat);
        }
        
        public int DeleteElementFormat(int elementFormatId) {
            return base.Channel.DeleteElementFormat(elementFormatId);
        }
        
        public System.Threading.Tasks.Task<int> DeleteElementFormatAsync(int elementFormatId) {
            return base.Channel.DeleteElementFormatAsync(elementFormatId);
        }
        
        public bool ModifyElementFormat(ElementFormat format) {
            return base.Channel.ModifyElementFormat(format);
        }
        
        public System.Threading.Tasks.Task<bool> ModifyElementFormatAsync(ElementFormat format) {
            return base.Channel.ModifyElementFormatAsync(format);
        }
        
        public int ModifyElementFormatOwner(int formatId, ElementFormat format, bool clearUserFormats) {
            return base.Channel.ModifyElementFormatOwner(formatId, format, clearUserFormats);
        }
        
        public System.Threading.Tasks.Task<int> ModifyElementFormatOwnerAsync(int formatId, ElementFormat format, bool clearUserFormats) {
            return base.Channel.ModifyElementFormatOwnerAsync(formatId, format, clearUserFormats);
        }
        
        public System.Collections.Generic.List<int> ApplyElementFormat(HierarchyElement element, ElementFormatScope scope, ElementFormatInfo formatInfo) {
            return base.Channel.ApplyElementFormat(element, scope, formatInfo);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<int>> ApplyElementFormatAsync(HierarchyElement element, ElementFormatScope scope, ElementFormatInfo formatInfo) {
            return base.Channel.ApplyElementFormatAsync(element, scope, formatInfo);
        }
        
        public System.Collections.Generic.List<ElementWithShareInfo> GetSharedElements() {
            return base.Channel.GetSharedElements();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ElementWithShareInfo>> GetSharedElementsAsync() {
            return base.Channel.GetSharedElementsAsync();
        }
        
        public System.Collections.Generic.List<DocumentWithShareInfo> GetSharedDocuments() {
            return base.Channel.GetSharedDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<DocumentWithShareInfo>> GetSharedDocumentsAsync() {
            return base.Channel.GetSharedDocumentsAsync();
        }
        
        public System.Tuple<System.Collections.Generic.List<ElementShareInfo>, System.Collections.Generic.List<DocumentShareInfo>> GetShareInfos() {
            return base.Channel.GetShareInfos();
        }
        
        public System.Threading.Tasks.Task<System.Tuple<System.Collections.Generic.List<ElementShareInfo>, System.Collections.Generic.List<DocumentShareInfo>>> GetShareInfosAsync() {
            return base.Channel.GetShareInfosAsync();
        }
        
        public System.Collections.Generic.List<ElementShareInfo> GetShareInfosElements() {
            return base.Channel.GetShareInfosElements();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ElementShareInfo>> GetShareInfosElementsAsync() {
            return base.Channel.GetShareInfosElementsAsync();
        }
        
        public System.Collections.Generic.List<DocumentShareInfo> GetShareInfosDocuments() {
            return base.Channel.GetShareInfosDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<DocumentShareInfo>> GetShareInfosDocumentsAsync() {
            return base.Channel.GetShareInfosDocumentsAsync();
        }
        
        public string ShareElement(ElementShareInfo shareInfo, bool disableMailNotification) {
            return base.Channel.ShareElement(shareInfo, disableMailNotification);
        }
        
        public System.Threading.Tasks.Task<string> ShareElementAsync(ElementShareInfo shareInfo, bool disableMailNotification) {
            return base.Channel.ShareElementAsync(shareInfo, disableMailNotification);
        }
        
        public string ShareDocument(DocumentShareInfo shareInfo, bool disableMailNotification) {
            return base.Channel.ShareDocument(shareInfo, disableMailNotification);
        }
        
        public System.Threading.Tasks.Task<string> ShareDocumentAsync(DocumentShareInfo shareInfo, bool disableMailNotification) {
            return base.Channel.ShareDocumentAsync(shareInfo, disableMailNotification);
        }
        
        public bool ShareRemove(string shareUri) {
            return base.Channel.ShareRemove(shareUri);
        }
        
        public System.Threading.Tasks.Task<bool> ShareRemoveAsync(string shareUri) {
            return base.Channel.ShareRemoveAsync(shareUri);
        }
        
        public void SetServerSettings(UnifyUserData settings) {
            base.Channel.SetServerSettings(settings);
        }
        
        public System.Threading.Tasks.Task SetServerSettingsAsync(UnifyUserData settings) {
            return base.Channel.SetServerSettingsAsync(settings);
        }
        
        public UnifyUserData GetServerSettings() {
            return base.Channel.GetServerSettings();
        }
        
        public System.Threading.Tasks.Task<UnifyUserData> GetServerSettingsAsync() {
            return base.Channel.GetServerSettingsAsync();
        }
        
        public System.Collections.Generic.List<ElementFormat> GetElementFormats(System.Collections.Generic.List<int> formatIds) {
            return base.Channel.GetElementFormats(formatIds);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<ElementFormat>> GetElementFormatsAsync(System.Collections.Generic.List<int> formatIds) {
            return base.Channel.GetElementFormatsAsync(formatIds);
        }
        
        public void DeleteReminder(int reminderID, bool deleteDependentObjects) {
            base.Channel.DeleteReminder(reminderID, deleteDependentObjects);
        }
        
        public System.Threading.Tasks.Task DeleteReminderAsync(int reminderID, bool deleteDependentObjects) {
            return base.Channel.DeleteReminderAsync(reminderID, deleteDependentObjects);
        }
        
        public int CreateUpdateReminder(Reminder toCreateUpdate) {
            return base.Channel.CreateUpdateReminder(toCreateUpdate);
        }
        
        public System.Threading.Tasks.Task<int> CreateUpdateReminderAsync(Reminder toCreateUpdate) {
            return base.Channel.CreateUpdateReminderAsync(toCreateUpdate);
        }
        
        public System.Collections.Generic.List<Reminder> GetReminders(System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, string itemURI, bool itemIncludeSubtree, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetReminders(creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemURI, itemIncludeSubtree, fillOptions, filter);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Reminder>> GetRemindersAsync(System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, string itemURI, bool itemIncludeSubtree, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetRemindersAsync(creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemURI, itemIncludeSubtree, fillOptions, filter);
        }
        
        public System.Collections.Generic.List<Reminder> GetRemindersMultiItemUri(System.Collections.Generic.List<string> itemURIs, System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, bool itemIncludeSubtree, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetRemindersMultiItemUri(itemURIs, creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemIncludeSubtree, fillOptions, filter);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Reminder>> GetRemindersMultiItemUriAsync(System.Collections.Generic.List<string> itemURIs, System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, bool itemIncludeSubtree, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetRemindersMultiItemUriAsync(itemURIs, creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemIncludeSubtree, fillOptions, filter);
        }
        
        public System.Collections.Generic.List<Reminder> GetRemindersActiveForItemUri(string itemUri, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetRemindersActiveForItemUri(itemUri, fillOptions, filter);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Reminder>> GetRemindersActiveForItemUriAsync(string itemUri, Reminder.FillOptions fillOptions, Reminder.CustomFilter filter) {
            return base.Channel.GetRemindersActiveForItemUriAsync(itemUri, fillOptions, filter);
        }
        
        public int GetRemindersCount(System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, string itemURI, bool itemIncludeSubtree) {
            return base.Channel.GetRemindersCount(creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemURI, itemIncludeSubtree);
        }
        
        public System.Threading.Tasks.Task<int> GetRemindersCountAsync(System.Nullable<int> creatorId, System.Nullable<int> recipientUserId, System.Nullable<int> recipientGroupId, System.Nullable<System.DateTime> reminderDateFrom, string itemURI, bool itemIncludeSubtree) {
            return base.Channel.GetRemindersCountAsync(creatorId, recipientUserId, recipientGroupId, reminderDateFrom, itemURI, itemIncludeSubtree);
        }
        
        public System.Guid CreateNotificationMessageRecipientsById(NotificationMessage message) {
            return base.Channel.CreateNotificationMessageRecipientsById(message);
        }
        
        public System.Threading.Tasks.Task<System.Guid> CreateNotificationMessageRecipientsByIdAsync(NotificationMessage message) {
            return base.Channel.CreateNotificationMessageRecipientsByIdAsync(message);
        }
        
        public void DeleteNotificationMessage(System.Guid notificationMessageGuid) {
            base.Channel.DeleteNotificationMessage(notificationMessageGuid);
        }
        
        public System.Threading.Tasks.Task DeleteNotificationMessageAsync(System.Guid notificationMessageGuid) {
            return base.Channel.DeleteNotificationMessageAsync(notificationMessageGuid);
        }
        
        public System.Guid CreateReminderNotificationMessage(Reminder followupEntry) {
            return base.Channel.CreateReminderNotificationMessage(followupEntry);
        }
        
        public System.Threading.Tasks.Task<System.Guid> CreateReminderNotificationMessageAsync(Reminder followupEntry) {
            return base.Channel.CreateReminderNotificationMessageAsync(followupEntry);
        }
        
        public System.Collections.Generic.List<FormField> GetFormFields() {
            return base.Channel.GetFormFields();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<FormField>> GetFormFieldsAsync() {
            return base.Channel.GetFormFieldsAsync();
        }
        
        public SearchForm GetSearchForm(int searchFormId) {
            return base.Channel.GetSearchForm(searchFormId);
        }
        
        public System.Threading.Tasks.Task<SearchForm> GetSearchFormAsync(int searchFormId) {
            return base.Channel.GetSearchFormAsync(searchFormId);
        }
        
        public System.Collections.Generic.List<RecentSearchItem> GetRecentSearchTerms(int count) {
            return base.Channel.GetRecentSearchTerms(count);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<RecentSearchItem>> GetRecentSearchTermsAsync(int count) {
            return base.Channel.GetRecentSearchTermsAsync(count);
        }
        
        public System.Collections.Generic.List<FavoriteSearchItem> GetFavoriteSearchTerms(System.Nullable<int> count) {
            return base.Channel.GetFavoriteSearchTerms(count);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<FavoriteSearchItem>> GetFavoriteSearchTermsAsync(System.Nullable<int> count) {
            return base.Channel.GetFavoriteSearchTermsAsync(count);
        }
        
        public void SaveSearchTermAsRecent(string term) {
            base.Channel.SaveSearchTermAsRecent(term);
        }
        
        public System.Threading.Tasks.Task SaveSearchTermAsRecentAsync(string term) {
            return base.Channel.SaveSearchTermAsRecentAsync(term);
        }
        
        public void SaveSearchTermAsFavorite(string term, string name) {
            base.Channel.SaveSearchTermAsFavorite(term, name);
        }
        
        public System.Threading.Tasks.Task SaveSearchTermAsFavoriteAsync(string term, string name) {
            return base.Channel.SaveSearchTermAsFavoriteAsync(term, name);
        }
        
        public void RemoveSearchTermFromFavorites(int linkId) {
            base.Channel.RemoveSearchTermFromFavorites(linkId);
        }
        
        public System.Threading.Tasks.Task RemoveSearchTermFromFavoritesAsync(int linkId) {
            return base.Channel.RemoveSearchTermFromFavoritesAsync(linkId);
        }
        
        public System.Collections.Generic.List<SearchFormInfo> ListSearchFormInfos() {
            return base.Channel.ListSearchFormInfos();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<SearchFormInfo>> ListSearchFormInfosAsync() {
            return base.Channel.ListSearchFormInfosAsync();
        }
        
        public System.Collections.Generic.List<TreeItem> GetFolderItemsWithLinks(string itemUriOrLink) {
            return base.Channel.GetFolderItemsWithLinks(itemUriOrLink);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetFolderItemsWithLinksAsync(string itemUriOrLink) {
            return base.Channel.GetFolderItemsWithLinksAsync(itemUriOrLink);
        }
        
        public TreeItem GetFolderItemWithLinks(string itemUriOrLink) {
            return base.Channel.GetFolderItemWithLinks(itemUriOrLink);
        }
        
        public System.Threading.Tasks.Task<TreeItem> GetFolderItemWithLinksAsync(string itemUriOrLink) {
            return base.Channel.GetFolderItemWithLinksAsync(itemUriOrLink);
        }
        
        public System.Collections.Generic.List<PluginInfo> GetPluginInfosForVersion(string fileVersion) {
            return base.Channel.GetPluginInfosForVersion(fileVersion);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<PluginInfo>> GetPluginInfosForVersionAsync(string fileVersion) {
            return base.Channel.GetPluginInfosForVersionAsync(fileVersion);
        }
        
        public System.Collections.Generic.List<TreeItem> GetSharedTreeItemsWithLinks() {
            return base.Channel.GetSharedTreeItemsWithLinks();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TreeItem>> GetSharedTreeItemsWithLinksAsync() {
            return base.Channel.GetSharedTreeItemsWithLinksAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetSharedHierarchyDocuments() {
            return base.Channel.GetSharedHierarchyDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetSharedHierarchyDocumentsAsync() {
            return base.Channel.GetSharedHierarchyDocumentsAsync();
        }
        
        public System.Collections.Generic.List<string> GetSearchAdDomains() {
            return base.Channel.GetSearchAdDomains();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetSearchAdDomainsAsync() {
            return base.Channel.GetSearchAdDomainsAsync();
        }
        
        public System.Collections.Generic.List<HierarchyDocument> GetBasketDocuments() {
            return base.Channel.GetBasketDocuments();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<HierarchyDocument>> GetBasketDocumentsAsync() {
            return base.Channel.GetBasketDocumentsAsync();
        }
    }
    #pragma warning restore 1591
}
