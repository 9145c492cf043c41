namespace Nornenia.Archive.HybridStore {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="HybridStore.IHybridStoreConfig")]
    internal interface IHybridStoreConfig {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantStatisticGet", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantStatisticGetResponse")]
        Nornenia.Archive.HybridStore.TenantStatisticGetResponse TenantStatisticGet(Nornenia.Archive.HybridStore.TenantStatisticGetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantStatisticGet", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantStatisticGetResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantStatisticGetResponse> TenantStatisticGetAsync(Nornenia.Archive.HybridStore.TenantStatisticGetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantDatabaseUpdate", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantDatabaseUpdateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantDatabaseUpdateHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantDatabaseUpdateResponse TenantDatabaseUpdate(Nornenia.Archive.HybridStore.TenantDatabaseUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantDatabaseUpdate", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantDatabaseUpdateResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantDatabaseUpdateResponse> TenantDatabaseUpdateAsync(Nornenia.Archive.HybridStore.TenantDatabaseUpdateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserListResponse")]
        Nornenia.Archive.HybridStore.TenantUserListResponse TenantUserList(Nornenia.Archive.HybridStore.TenantUserListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserListResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantUserListResponse> TenantUserListAsync(Nornenia.Archive.HybridStore.TenantUserListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserAddResponse")]
        Nornenia.Archive.HybridStore.TenantUserAddResponse TenantUserAdd(Nornenia.Archive.HybridStore.TenantUserAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserAddResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantUserAddResponse> TenantUserAddAsync(Nornenia.Archive.HybridStore.TenantUserAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserRemoveResponse")]
        Nornenia.Archive.HybridStore.TenantUserRemoveResponse TenantUserRemove(Nornenia.Archive.HybridStore.TenantUserRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserRemoveResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantUserRemoveResponse> TenantUserRemoveAsync(Nornenia.Archive.HybridStore.TenantUserRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserSet", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserSetResponse")]
        Nornenia.Archive.HybridStore.TenantUserSetResponse TenantUserSet(Nornenia.Archive.HybridStore.TenantUserSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantUserSet", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantUserSetResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantUserSetResponse> TenantUserSetAsync(Nornenia.Archive.HybridStore.TenantUserSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeListHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantSchemeListResponse TenantSchemeList(Nornenia.Archive.HybridStore.TenantSchemeListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeListResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantSchemeListResponse> TenantSchemeListAsync(Nornenia.Archive.HybridStore.TenantSchemeListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeAddResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeAddHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantSchemeAddResponse TenantSchemeAdd(Nornenia.Archive.HybridStore.TenantSchemeAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeAddResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantSchemeAddResponse> TenantSchemeAddAsync(Nornenia.Archive.HybridStore.TenantSchemeAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeRemoveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeRemoveHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantSchemeRemoveResponse TenantSchemeRemove(Nornenia.Archive.HybridStore.TenantSchemeRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeRemoveResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantSchemeRemoveResponse> TenantSchemeRemoveAsync(Nornenia.Archive.HybridStore.TenantSchemeRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeChangeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeChangeHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantSchemeChangeResponse TenantSchemeChange(Nornenia.Archive.HybridStore.TenantSchemeChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantSchemeChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantSchemeChangeResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantSchemeChangeResponse> TenantSchemeChangeAsync(Nornenia.Archive.HybridStore.TenantSchemeChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantLocationListHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantLocationListResponse TenantLocationList(Nornenia.Archive.HybridStore.TenantLocationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationListResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantLocationListResponse> TenantLocationListAsync(Nornenia.Archive.HybridStore.TenantLocationListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationAddResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantLocationAddHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantLocationAddResponse TenantLocationAdd(Nornenia.Archive.HybridStore.TenantLocationAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationAddResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantLocationAddResponse> TenantLocationAddAsync(Nornenia.Archive.HybridStore.TenantLocationAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationRemoveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantLocationRemoveHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantLocationRemoveResponse TenantLocationRemove(Nornenia.Archive.HybridStore.TenantLocationRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationRemoveResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantLocationRemoveResponse> TenantLocationRemoveAsync(Nornenia.Archive.HybridStore.TenantLocationRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationChangeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantLocationChangeHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantLocationChangeResponse TenantLocationChange(Nornenia.Archive.HybridStore.TenantLocationChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantLocationChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantLocationChangeResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantLocationChangeResponse> TenantLocationChangeAsync(Nornenia.Archive.HybridStore.TenantLocationChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobListHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobListResponse TenantJobList(Nornenia.Archive.HybridStore.TenantJobListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobList", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobListResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobListResponse> TenantJobListAsync(Nornenia.Archive.HybridStore.TenantJobListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobFind", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobFindResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobFindHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobFindResponse TenantJobFind(Nornenia.Archive.HybridStore.TenantJobFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobFind", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobFindResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobFindResponse> TenantJobFindAsync(Nornenia.Archive.HybridStore.TenantJobFindRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobAddResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobAddHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobAddResponse TenantJobAdd(Nornenia.Archive.HybridStore.TenantJobAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobAdd", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobAddResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobAddResponse> TenantJobAddAsync(Nornenia.Archive.HybridStore.TenantJobAddRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobRemoveResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobRemoveHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobRemoveResponse TenantJobRemove(Nornenia.Archive.HybridStore.TenantJobRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobRemove", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobRemoveResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobRemoveResponse> TenantJobRemoveAsync(Nornenia.Archive.HybridStore.TenantJobRemoveRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobChangeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobChangeHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobChangeResponse TenantJobChange(Nornenia.Archive.HybridStore.TenantJobChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobChange", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobChangeResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobChangeResponse> TenantJobChangeAsync(Nornenia.Archive.HybridStore.TenantJobChangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobGetStatus", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobGetStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobGetStatusHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobGetStatusResponse TenantJobGetStatus(Nornenia.Archive.HybridStore.TenantJobGetStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobGetStatus", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobGetStatusResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobGetStatusResponse> TenantJobGetStatusAsync(Nornenia.Archive.HybridStore.TenantJobGetStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobStartScheduler", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobStartSchedulerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobStartSchedulerHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobStartSchedulerResponse TenantJobStartScheduler(Nornenia.Archive.HybridStore.TenantJobStartSchedulerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobStartScheduler", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobStartSchedulerResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobStartSchedulerResponse> TenantJobStartSchedulerAsync(Nornenia.Archive.HybridStore.TenantJobStartSchedulerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobStopScheduler", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobStopSchedulerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.HybridStore.HybridStoreFault1), Action="http://tempuri.org/IHybridStoreConfig/TenantJobStopSchedulerHybridStoreFaultFault", Name="HybridStoreFault", Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API")]
        Nornenia.Archive.HybridStore.TenantJobStopSchedulerResponse TenantJobStopScheduler(Nornenia.Archive.HybridStore.TenantJobStopSchedulerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/TenantJobStopScheduler", ReplyAction="http://tempuri.org/IHybridStoreConfig/TenantJobStopSchedulerResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.TenantJobStopSchedulerResponse> TenantJobStopSchedulerAsync(Nornenia.Archive.HybridStore.TenantJobStopSchedulerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminListTenants", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminListTenantsResponse")]
        Nornenia.Archive.HybridStore.AdminListTenantsResponse AdminListTenants(Nornenia.Archive.HybridStore.AdminListTenantsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminListTenants", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminListTenantsResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.AdminListTenantsResponse> AdminListTenantsAsync(Nornenia.Archive.HybridStore.AdminListTenantsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminGetTenant", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminGetTenantResponse")]
        Nornenia.Archive.HybridStore.AdminGetTenantResponse AdminGetTenant(Nornenia.Archive.HybridStore.AdminGetTenantRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminGetTenant", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminGetTenantResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.AdminGetTenantResponse> AdminGetTenantAsync(Nornenia.Archive.HybridStore.AdminGetTenantRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminCreateTenant", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminCreateTenantResponse")]
        Nornenia.Archive.HybridStore.AdminCreateTenantResponse AdminCreateTenant(Nornenia.Archive.HybridStore.AdminCreateTenantRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHybridStoreConfig/AdminCreateTenant", ReplyAction="http://tempuri.org/IHybridStoreConfig/AdminCreateTenantResponse")]
        System.Threading.Tasks.Task<Nornenia.Archive.HybridStore.AdminCreateTenantResponse> AdminCreateTenantAsync(Nornenia.Archive.HybridStore.AdminCreateTenantRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API.Config", Name="JobDays")]
    [System.FlagsAttribute()]
    internal enum JobDays : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Monday = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Tuesday = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wednesday = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Thursday = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Friday = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Saturday = 32,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sunday = 64,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllDays = 127,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Weekdays = 31,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Weekend = 96,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/HybridStore.API.Config", Name="JobStatus")]
    internal enum JobStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Undefined = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Stopped = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sleeping = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Working = 3,
    }
}
