using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Nornenia.Archive.HybridStore
{
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobFind", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class TenantJobFindRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public int jobId;

    public TenantJobFindRequest()
    {
    }

    public TenantJobFindRequest(Guid clientId, int jobId)
    {
      this.clientId = clientId;
      this.jobId = jobId;
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobFindResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class TenantJobFindResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public HybridStoreJob TenantJobFindResult;

    public TenantJobFindResponse()
    {
    }

    public TenantJobFindResponse(HybridStoreJob TenantJobFindResult)
    {
      this.TenantJobFindResult = TenantJobFindResult;
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobAdd", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class TenantJobAddRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public HybridStoreJob job;

    public TenantJobAddRequest()
    {
    }

    public TenantJobAddRequest(Guid clientId, HybridStoreJob job)
    {
      this.clientId = clientId;
      this.job = job;
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobAddResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  internal class TenantJobAddResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public int TenantJobAddResult;

    public TenantJobAddResponse()
    {
    }

    public TenantJobAddResponse(int TenantJobAddResult)
    {
      this.TenantJobAddResult = TenantJobAddResult;
    }
  }

  [MessageContract(WrapperName = "TenantJobRemove", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class TenantJobRemoveRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public int jobId;

    public TenantJobRemoveRequest()
    {
    }

    public TenantJobRemoveRequest(Guid clientId, int jobId)
    {
      this.clientId = clientId;
      this.jobId = jobId;
    }
  }

  [MessageContract(WrapperName = "TenantJobRemoveResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class TenantJobRemoveResponse
  {
    public TenantJobRemoveResponse()
    {
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobChange", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class TenantJobChangeRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public HybridStoreJob job;

    public TenantJobChangeRequest()
    {
    }

    public TenantJobChangeRequest(Guid clientId, HybridStoreJob job)
    {
      this.clientId = clientId;
      this.job = job;
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  [MessageContract(WrapperName = "TenantJobChangeResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class TenantJobChangeResponse
  {
    public TenantJobChangeResponse()
    {
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "TenantJobGetStatus", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  internal class TenantJobGetStatusRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public int jobId;

    public TenantJobGetStatusRequest()
    {
    }

    public TenantJobGetStatusRequest(Guid clientId, int jobId)
    {
      this.clientId = clientId;
      this.jobId = jobId;
    }
  }

  [MessageContract(WrapperName = "TenantJobGetStatusResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  internal class TenantJobGetStatusResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public JobStatus TenantJobGetStatusResult;

    public TenantJobGetStatusResponse()
    {
    }

    public TenantJobGetStatusResponse(JobStatus TenantJobGetStatusResult)
    {
      this.TenantJobGetStatusResult = TenantJobGetStatusResult;
    }
  }

  [MessageContract(WrapperName = "TenantJobStartScheduler", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class TenantJobStartSchedulerRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public int jobId;

    public TenantJobStartSchedulerRequest()
    {
    }

    public TenantJobStartSchedulerRequest(Guid clientId, int jobId)
    {
      this.clientId = clientId;
      this.jobId = jobId;
    }
  }

  [MessageContract(WrapperName = "TenantJobStartSchedulerResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class TenantJobStartSchedulerResponse
  {
    public TenantJobStartSchedulerResponse()
    {
    }
  }

  [MessageContract(WrapperName = "TenantJobStopScheduler", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  internal class TenantJobStopSchedulerRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid clientId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
    public int jobId;
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
    public bool wait;

    public TenantJobStopSchedulerRequest()
    {
    }

    public TenantJobStopSchedulerRequest(Guid clientId, int jobId, bool wait)
    {
      this.clientId = clientId;
      this.jobId = jobId;
      this.wait = wait;
    }
  }

  [MessageContract(WrapperName = "TenantJobStopSchedulerResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class TenantJobStopSchedulerResponse
  {
    public TenantJobStopSchedulerResponse()
    {
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "AdminListTenants", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  internal class AdminListTenantsRequest
  {
    public AdminListTenantsRequest()
    {
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "AdminListTenantsResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class AdminListTenantsResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public List<HybridStoreTenant> AdminListTenantsResult;

    public AdminListTenantsResponse()
    {
    }

    public AdminListTenantsResponse(List<HybridStoreTenant> AdminListTenantsResult)
    {
      this.AdminListTenantsResult = AdminListTenantsResult;
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "AdminGetTenant", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class AdminGetTenantRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid tenantId;

    public AdminGetTenantRequest()
    {
    }

    public AdminGetTenantRequest(Guid tenantId)
    {
      this.tenantId = tenantId;
    }
  }

  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [MessageContract(WrapperName = "AdminGetTenantResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class AdminGetTenantResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public HybridStoreTenantFull AdminGetTenantResult;

    public AdminGetTenantResponse()
    {
    }

    public AdminGetTenantResponse(HybridStoreTenantFull AdminGetTenantResult)
    {
      this.AdminGetTenantResult = AdminGetTenantResult;
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  [MessageContract(WrapperName = "AdminCreateTenant", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  internal class AdminCreateTenantRequest
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public HybridStoreTenantFull tenantId;

    public AdminCreateTenantRequest()
    {
    }

    public AdminCreateTenantRequest(HybridStoreTenantFull tenantId)
    {
      this.tenantId = tenantId;
    }
  }

  [MessageContract(WrapperName = "AdminCreateTenantResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
  [DebuggerStepThrough]
  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  internal class AdminCreateTenantResponse
  {
    [MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
    public Guid AdminCreateTenantResult;

    public AdminCreateTenantResponse()
    {
    }

    public AdminCreateTenantResponse(Guid AdminCreateTenantResult)
    {
      this.AdminCreateTenantResult = AdminCreateTenantResult;
    }
  }

  [GeneratedCode("System.ServiceModel", "4.0.0.0")]
  [DebuggerStepThrough]
  internal class HybridStoreConfigClient : ClientBase<IHybridStoreConfig>, IHybridStoreConfig
  {
    public HybridStoreConfigClient()
    {
    }

    public HybridStoreConfigClient(string endpointConfigurationName) : base(endpointConfigurationName)
    {
    }

    public HybridStoreConfigClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
    {
    }

    public HybridStoreConfigClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
    {
    }

    public HybridStoreConfigClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
    {
    }

    public TenantStatisticGetResponse TenantStatisticGet(TenantStatisticGetRequest request)
    {
      return this.Channel.TenantStatisticGet(request);
    }

    public System.Threading.Tasks.Task<TenantStatisticGetResponse> TenantStatisticGetAsync(TenantStatisticGetRequest request)
    {
      return this.Channel.TenantStatisticGetAsync(request);
    }

    public TenantDatabaseUpdateResponse TenantDatabaseUpdate(TenantDatabaseUpdateRequest request)
    {
      return this.Channel.TenantDatabaseUpdate(request);
    }

    public System.Threading.Tasks.Task<TenantDatabaseUpdateResponse> TenantDatabaseUpdateAsync(TenantDatabaseUpdateRequest request)
    {
      return this.Channel.TenantDatabaseUpdateAsync(request);
    }

    public TenantUserListResponse TenantUserList(TenantUserListRequest request)
    {
      return this.Channel.TenantUserList(request);
    }

    public System.Threading.Tasks.Task<TenantUserListResponse> TenantUserListAsync(TenantUserListRequest request)
    {
      return this.Channel.TenantUserListAsync(request);
    }

    public TenantUserAddResponse TenantUserAdd(TenantUserAddRequest request)
    {
      return this.Channel.TenantUserAdd(request);
    }

    public System.Threading.Tasks.Task<TenantUserAddResponse> TenantUserAddAsync(TenantUserAddRequest request)
    {
      return this.Channel.TenantUserAddAsync(request);
    }

    public TenantUserRemoveResponse TenantUserRemove(TenantUserRemoveRequest request)
    {
      return this.Channel.TenantUserRemove(request);
    }

    public System.Threading.Tasks.Task<TenantUserRemoveResponse> TenantUserRemoveAsync(TenantUserRemoveRequest request)
    {
      return this.Channel.TenantUserRemoveAsync(request);
    }

    public TenantUserSetResponse TenantUserSet(TenantUserSetRequest request)
    {
      return this.Channel.TenantUserSet(request);
    }

    public System.Threading.Tasks.Task<TenantUserSetResponse> TenantUserSetAsync(TenantUserSetRequest request)
    {
      return this.Channel.TenantUserSetAsync(request);
    }

    public TenantSchemeListResponse TenantSchemeList(TenantSchemeListRequest request)
    {
      return this.Channel.TenantSchemeList(request);
    }

    public System.Threading.Tasks.Task<TenantSchemeListResponse> TenantSchemeListAsync(TenantSchemeListRequest request)
    {
      return this.Channel.TenantSchemeListAsync(request);
    }

    public TenantSchemeAddResponse TenantSchemeAdd(TenantSchemeAddRequest request)
    {
      return this.Channel.TenantSchemeAdd(request);
    }

    public System.Threading.Tasks.Task<TenantSchemeAddResponse> TenantSchemeAddAsync(TenantSchemeAddRequest request)
    {
      return this.Channel.TenantSchemeAddAsync(request);
    }

    public TenantSchemeRemoveResponse TenantSchemeRemove(TenantSchemeRemoveRequest request)
    {
      return this.Channel.TenantSchemeRemove(request);
    }

    public System.Threading.Tasks.Task<TenantSchemeRemoveResponse> TenantSchemeRemoveAsync(TenantSchemeRemoveRequest request)
    {
      return this.Channel.TenantSchemeRemoveAsync(request);
    }

    public TenantSchemeChangeResponse TenantSchemeChange(TenantSchemeChangeRequest request)
    {
      return this.Channel.TenantSchemeChange(request);
    }

    public System.Threading.Tasks.Task<TenantSchemeChangeResponse> TenantSchemeChangeAsync(TenantSchemeChangeRequest request)
    {
      return this.Channel.TenantSchemeChangeAsync(request);
    }

    public TenantLocationListResponse TenantLocationList(TenantLocationListRequest request)
    {
      return this.Channel.TenantLocationList(request);
    }

    public System.Threading.Tasks.Task<TenantLocationListResponse> TenantLocationListAsync(TenantLocationListRequest request)
    {
      return this.Channel.TenantLocationListAsync(request);
    }

    public TenantLocationAddResponse TenantLocationAdd(TenantLocationAddRequest request)
    {
      return this.Channel.TenantLocationAdd(request);
    }

    public System.Threading.Tasks.Task<TenantLocationAddResponse> TenantLocationAddAsync(TenantLocationAddRequest request)
    {
      return this.Channel.TenantLocationAddAsync(request);
    }

    public TenantLocationRemoveResponse TenantLocationRemove(TenantLocationRemoveRequest request)
    {
      return this.Channel.TenantLocationRemove(request);
    }

    public System.Threading.Tasks.Task<TenantLocationRemoveResponse> TenantLocationRemoveAsync(TenantLocationRemoveRequest request)
    {
      return this.Channel.TenantLocationRemoveAsync(request);
    }

    public TenantLocationChangeResponse TenantLocationChange(TenantLocationChangeRequest request)
    {
      return this.Channel.TenantLocationChange(request);
    }

    public System.Threading.Tasks.Task<TenantLocationChangeResponse> TenantLocationChangeAsync(TenantLocationChangeRequest request)
    {
      return this.Channel.TenantLocationChangeAsync(request);
    }

    public TenantJobListResponse TenantJobList(TenantJobListRequest request)
    {
      return this.Channel.TenantJobList(request);
    }

    public System.Threading.Tasks.Task<TenantJobListResponse> TenantJobListAsync(TenantJobListRequest request)
    {
      return this.Channel.TenantJobListAsync(request);
    }

    public TenantJobFindResponse TenantJobFind(TenantJobFindRequest request)
    {
      return this.Channel.TenantJobFind(request);
    }

    public System.Threading.Tasks.Task<TenantJobFindResponse> TenantJobFindAsync(TenantJobFindRequest request)
    {
      return this.Channel.TenantJobFindAsync(request);
    }

    public TenantJobAddResponse TenantJobAdd(TenantJobAddRequest request)
    {
      return this.Channel.TenantJobAdd(request);
    }

    public System.Threading.Tasks.Task<TenantJobAddResponse> TenantJobAddAsync(TenantJobAddRequest request)
    {
      return this.Channel.TenantJobAddAsync(request);
    }

    public TenantJobRemoveResponse TenantJobRemove(TenantJobRemoveRequest request)
    {
      return this.Channel.TenantJobRemove(request);
    }

    public System.Threading.Tasks.Task<TenantJobRemoveResponse> TenantJobRemoveAsync(TenantJobRemoveRequest request)
    {
      return this.Channel.TenantJobRemoveAsync(request);
    }

    public TenantJobChangeResponse TenantJobChange(TenantJobChangeRequest request)
    {
      return this.Channel.TenantJobChange(request);
    }

    public System.Threading.Tasks.Task<TenantJobChangeResponse> TenantJobChangeAsync(TenantJobChangeRequest request)
    {
      return this.Channel.TenantJobChangeAsync(request);
    }

    public TenantJobGetStatusResponse TenantJobGetStatus(TenantJobGetStatusRequest request)
    {
      return this.Channel.TenantJobGetStatus(request);
    }

    public System.Threading.Tasks.Task<TenantJobGetStatusResponse> TenantJobGetStatusAsync(TenantJobGetStatusRequest request)
    {
      return this.Channel.TenantJobGetStatusAsync(request);
    }

    public TenantJobStartSchedulerResponse TenantJobStartScheduler(TenantJobStartSchedulerRequest request)
    {
      return this.Channel.TenantJobStartScheduler(request);
    }

    public System.Threading.Tasks.Task<TenantJobStartSchedulerResponse> TenantJobStartSchedulerAsync(TenantJobStartSchedulerRequest request)
    {
      return this.Channel.TenantJobStartSchedulerAsync(request);
    }

    public TenantJobStopSchedulerResponse TenantJobStopScheduler(TenantJobStopSchedulerRequest request)
    {
      return this.Channel.TenantJobStopScheduler(request);
    }

    public System.Threading.Tasks.Task<TenantJobStopSchedulerResponse> TenantJobStopSchedulerAsync(TenantJobStopSchedulerRequest request)
    {
      return this.Channel.TenantJobStopSchedulerAsync(request);
    }

    public AdminListTenantsResponse AdminListTenants(AdminListTenantsRequest request)
    {
      return this.Channel.AdminListTenants(request);
    }

    public System.Threading.Tasks.Task<AdminListTenantsResponse> AdminListTenantsAsync(AdminListTenantsRequest request)
    {
      return this.Channel.AdminListTenantsAsync(request);
    }

    public AdminGetTenantResponse AdminGetTenant(AdminGetTenantRequest request)
    {
      return this.Channel.AdminGetTenant(request);
    }

    public System.Threading.Tasks.Task<AdminGetTenantResponse> AdminGetTenantAsync(AdminGetTenantRequest request)
    {
      return this.Channel.AdminGetTenantAsync(request);
    }

    public AdminCreateTenantResponse AdminCreateTenant(AdminCreateTenantRequest request)
    {
      return this.Channel.AdminCreateTenant(request);
    }

    public System.Threading.Tasks.Task<AdminCreateTenantResponse> AdminCreateTenantAsync(AdminCreateTenantRequest request)
    {
      return this.Channel.AdminCreateTenantAsync(request);
    }
  }
}
