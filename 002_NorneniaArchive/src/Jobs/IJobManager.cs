/*
 * Declares a WCF service contract for managing jobs, plus a flags enum of weekdays for schedules.
 * CreateJob takes a JobDescription and returns a string, and nearly every other operation takes a
 * string jobId to start, stop, change, read logs or handle files. Every operation declares
 * JobFault as its fault contract, so service errors reach callers as typed SOAP faults rather than
 * as generic faults. Days values combine bitwise, so one int can hold any set of days.
 */
namespace Nornenia.Archive.Jobs {
    using System;
    
    
    /// <summary>
    /// Each day owns one bit, so any schedule is an OR of days; for example Monday|Wednesday|Friday
    /// is 1+4+16 = 21. There is no member for zero, so a value with no days set prints as "0" from
    /// ToString.
    /// </summary>
    [System.Flags()]
    public enum Days : int {
        
        Monday = 1,
        
        Tuesday = 2,
        
        Wednesday = 4,
        
        Thursday = 8,
        
        Friday = 16,
        
        Saturday = 32,
        
        Sunday = 64,
        
        /// <summary>
        /// AllDays sets all seven bits: Weekdays 31 (1+2+4+8+16) plus Weekend 96 (32+64) gives 127.
        /// </summary>
        AllDays = 127,
        
        /// <summary>
        /// Weekdays covers Monday through Friday. A combined value that equals exactly 31 prints as
        /// "Weekdays" rather than as the five day names.
        /// </summary>
        Weekdays = 31,
        
        Weekend = 96,
    }
    
    /// <summary>
    /// The contract namespace forms part of the action names and XML element names on the wire, so
    /// changing it stops existing clients from matching these operations.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.lormezo.com/webservices/NORNENIA-STORAGE/Nornenia.Archive.Jobs")]
    public interface IJobManager {
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void StartJob(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        bool StopJob(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        string CreateJob(Nornenia.Archive.Jobs.JobDescription job);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void UpdateJob(Nornenia.Archive.Jobs.JobDescription job);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        bool DeleteJob(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        Nornenia.Archive.Jobs.JobDescription GetJob(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void SetJobStatus(string jobId, bool active);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        System.Collections.Generic.List<Nornenia.Archive.Jobs.JobDescription> ListAllJobs(Nornenia.Archive.Jobs.Product norneniaProduct);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        System.Collections.Generic.List<Nornenia.Archive.Jobs.JobDescription> ListRunningJobs(Nornenia.Archive.Jobs.Product norneniaProduct);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        System.Collections.Generic.List<(Nornenia.Archive.Jobs.LogType, int)> GetLogTypes(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        System.Collections.Generic.List<Nornenia.Archive.Jobs.LogEntry> GetLog(string jobId);
        
        /// <summary>
        /// Takes the same searchParams list as GetLogCountFiltered, which has no SearchPaging
        /// argument. A caller can pass one filter to both, to get a total count and a page of
        /// entries.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        System.Collections.Generic.List<Nornenia.Archive.Jobs.LogEntry> GetLogFiltered(string jobId, System.Collections.Generic.List<Nornenia.Archive.Jobs.SearchParam> searchParams, Nornenia.Archive.Jobs.SearchPaging searchPaging);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        int GetLogCountFiltered(string jobId, System.Collections.Generic.List<Nornenia.Archive.Jobs.SearchParam> searchParams);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void ClearLog(string jobId);
        
        /// <summary>
        /// The offset is a long while each chunk is a byte[], so a single call carries a limited
        /// amount of data but can still address a position beyond the int range.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void JobFileAdd(string jobId, string name, byte[] data, long offset);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        bool JobFileVerify(string jobId, string name, string checksum);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void JobFileDelete(string jobId, string name);
        
        /// <summary>
        /// The length is an int, so each read returns at most one array's worth of bytes. Larger
        /// files need repeated calls with increasing offsets.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        byte[] JobFileGet(string jobId, string name, long offset, int length);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        Nornenia.Archive.Jobs.JobFile[] JobFileList(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        void StartJobImmediately(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        [System.ServiceModel.FaultContractAttribute(typeof(Nornenia.Archive.Jobs.JobFault))]
        string JobsGetProgress(string jobId);
    }
}
