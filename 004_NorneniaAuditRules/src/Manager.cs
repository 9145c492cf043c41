/*
 * Buffers audit log entries in a shared queue and hands them in batches to Worker.Process on
 * background threads. The constructor reads the settings and starts the configured number of
 * worker threads, each of which loops in flushLogQueue(false) until it takes a null stop signal.
 * The first AddLogEntry runs Initialize, which warms up a Worker and starts a timer that drains
 * queues smaller than BatchSize. The queue is guarded by workerLockObject, and flushEvent wakes
 * one waiting worker per Set. Dispose or the finalizer enqueues one stop signal per worker, joins
 * them, then flushes what is left.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using log4net;
using Nornenia.Audit.Config;

namespace Nornenia.Audit.Rules
{
    /// <summary>
    /// 稽核管理員
    /// </summary>
    public class Manager : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 工作執行緒列表 (含監視)
        /// </summary>
        private List<Thread> workerThreads;

        /// <summary>
        /// 工作執行緒鎖定用物件
        /// </summary>
        private object workerLockObject;

        /// <summary>
        /// 批次寫入稽核記錄執行緒
        /// </summary>
        private Timer flushTimer;

        /// <summary>
        /// 暫存稽核記錄處理佇列
        /// </summary>
        private Queue<AuditLogEntry> logQueue;

        /// <summary>
        /// 執行緒同步用事件
        /// </summary>
        private EventWaitHandle flushEvent;

        /// <summary>
        /// 初始化完成旗標，用來阻止 AddLogEntry() 在執行 Initialize() 過程中重複送入稽核記錄
        /// </summary>
        private bool? initialized;

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Current Config
        /// </summary>
        private static Configuration configuration = null;

        #endregion

        #region Singleton

        /// <summary>
        /// Created on the first read of Instance, so that first read also starts the worker
        /// threads.
        /// </summary>
        private static Manager instance;

        /// <summary>
        /// Nornenia.Audit.Rules.Manager 的單一實體
        /// </summary>
        public static Manager Instance
        {
            get
            {
                if (instance == null)
                {
                    LogHelper.MyDebug(logger, () => "Creating Manager instance...");

                    instance = new Manager();
                }

                return instance;
            }
        }

        #endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Manager" /> class.
        /// 預設建構子.
        /// </summary>
        public Manager()
        {
            // The list, lock object and queue are shared by every worker thread, the timer
            // callback and callers of AddLogEntry.
            this.workerThreads = new List<Thread>();
            this.workerLockObject = new object();
            this.logQueue = new Queue<AuditLogEntry>();

            // 使用 AutoResetEvent(false) 用來取消掉 this.initialized = false 時的 flushEvent.WaitOne() 的阻塞狀態
            this.flushEvent = new AutoResetEvent(false);

            // These defaults are only stored here; the constructor sets them but reads none of
            // them.
            this.DefaultDbConnString = string.Empty;
            this.DefaultDbType = "SqlServer";
            this.DefaultDbSchema = "dbo";
            this.DefaultDbTable = "audit";

            // Each Config read goes through the getter, which throws if the section is missing, so
            // construction fails before any thread starts.
            int workerThreadCount = Config.NumberOfWorkerThreads;
            int batchSize = Config.BatchSize;
            int flushInterval = Config.FlushTimer;
            RuleBookConfigurationCollection ruleBooks = Config.RuleBooks;
            // Null when no rule books are configured; the count is used only in the debug message
            // below.
            int? ruleBookCount = ruleBooks == null ? (int?)null : ruleBooks.Count;

            LogHelper.MyDebug(logger, () => 
                string.Format(@"
                    Manager Config:
                    NumberOfWorkerThreads: {0}
                    BatchSize: {1}
                    FlushTimer: {2}; 
                    RuleBooks.Count: {3}"
                , 
                    workerThreadCount, 
                    batchSize, 
                    flushInterval, 
                    ruleBookCount
                )
            );

            // 異步執行緒啟動	
            for (int i = 1; i <= workerThreadCount; i++)
            {
                // Names are 1-based, e.g. three workers are named "#1" to "#3".
                var workerName = string.Format("Worker Thread #{0}", i);

                try
                {
                    // Background threads do not keep the process alive; each runs the
                    // parameterless flushLogQueue, which enters worker mode.
                    Thread thread = new Thread(new ThreadStart(this.flushLogQueue)) { IsBackground = true, Name = workerName };
                    // The thread is listed before Start, so the list's count matches the threads
                    // the constructor tried to start.
                    this.workerThreads.Add(thread);

                    thread.Start();
                }
                catch (ThreadStartException ex)
                {
                    // A failed start is logged and the loop goes on to create the remaining
                    // workers.
                    LogHelper.MyError(logger, () => string.Format(@"
                        ThreadStartException:
                        Thread: {0}, Exception: {1}", workerName, ex));
                }
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// 載入指定的 exeConfig 檔案
        /// </summary>
        /// <param name="configFile">exeConfig 檔案路徑</param>
        public static void LoadConfiguration(string configFile)
        {
            // Call this before Instance is first read for the constructor's thread count to come
            // from this file.
            var exeConfigMap = new ExeConfigurationFileMap();

            exeConfigMap.ExeConfigFilename = configFile;

            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(exeConfigMap, ConfigurationUserLevel.None);

            // Once set, every later Config read uses this file instead of the application's own
            // configuration.
            configuration = config;
        }

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Gets 稽核系統設定
        /// </summary>
        public static NorneniaAuditConfiguration Config
        {
            get
            {
                // The section is looked up again on every access; nothing is cached here.
                try
                {
                    NorneniaAuditConfiguration config;
                    if (configuration == null)
                    {
                        config =
                            (NorneniaAuditConfiguration)ConfigurationManager.GetSection(
                                NorneniaAuditConfiguration.SectionName);
                    }
                    else
                    {
                        config =
                            (NorneniaAuditConfiguration)configuration.GetSection(NorneniaAuditConfiguration.SectionName);
                    }

                    if (config == null)
                    {
                        // Thrown inside the try, so the catch below logs it before it propagates.
                        throw new ArgumentException("The \"Nornenia.Audit\" section not defined.");
                    }

                    return config;
                }
                catch (Exception ex)
                {
                    // Logged and rethrown with "throw;" so the original stack trace is kept.
                    LogHelper.MyErrorThread(logger, () => "Throw Exception: " + ex.ToString(), ex);

                    throw;
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets 自定義規則觸發條件 e.g. DefaultDbConnString = ConfigurationManager.ConnectionStrings["Default"].ConnectionString
        /// </summary>
        public string DefaultDbConnString { get; set; }

        /// <summary>
        /// Gets or sets 自定義規則觸發條件 e.g. DefaultDbType = "SqlServer"
        /// </summary>
        public string DefaultDbType { get; set; }

        /// <summary>
        /// Gets or sets 自定義規則觸發條件 e.g. DefaultDbSchema = "dbo"
        /// </summary>
        public string DefaultDbSchema { get; set; }

        /// <summary>
        /// Gets or sets 自定義規則觸發條件 e.g. DefaultDbTable = "audit"
        /// </summary>
        public string DefaultDbTable { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// 加入稽核記錄
        /// </summary>
        /// <param name="logEntry">稽核記錄資料實體</param>
        public void AddLogEntry(AuditLogEntry logEntry)
        {
            // The first call runs Initialize on the caller's thread; initialized moves from null
            // to false to true.
            if (initialized == null)
            {
                this.Initialize();
            }

            // The same lock the workers and timer take while inspecting or dequeuing.
            lock (this.workerLockObject)
            {
                this.logQueue.Enqueue(logEntry);
            }

            // Callers arriving while another thread is still in Initialize skip the Set;
            // Initialize's own final Set wakes a worker for their entries.
            if (initialized.Value)
            {
                bool signaled = this.flushEvent.Set();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// 初始化
        /// </summary>
        protected void Initialize()
        {
            // Setting false rather than leaving null stops concurrent callers from running
            // Initialize a second time.
            this.initialized = false;

            LogHelper.MyDebugThread(logger, () => "Initializing...");

            // 預先以背景執行緒相同的處理機制執行一次，避免相關程序
            // 在剛開始執行時花較長的時間，影響到正常的業務流程。
            Worker worker = new Worker();
            // A single throwaway entry pushes Worker through its full processing path once, before
            // real entries arrive.
            worker.Process(new List<AuditLogEntry> { new AuditLogEntry()
                                                         {
                                                             UserId = string.Empty, 
                                                             Source = -1, 
                                                             Action = "BATCH_INIT",
                                                             ObjectId = null,
                                                             Description = "Initial Only, Not save to any Database.",
                                                             Content = null
                                                         } });

            LogHelper.MyDebug(logger, () => string.Format("Initialized. FlushTimer: {0} seconds.", Config.FlushTimer));

            // A due time of 0 fires the callback at once; the period converts seconds to
            // milliseconds, e.g. FlushTimer 5 gives 5000 ms. A FlushTimer of 0 gives a period of
            // 0, which fires only once.
            this.flushTimer = new Timer(this.writeLogsWhenFlushTimerTriggered, null, 0, Config.FlushTimer * 1000);

            this.initialized = true;

            // Wakes one waiting worker to pick up anything queued while initialization ran.
            this.flushEvent.Set();
        }

        private void writeLogsWhenFlushTimerTriggered(object state)
        {
            // The timer flushes only small remainders, e.g. with BatchSize 50, 30 queued are
            // drained here, while 60 queued are left to the workers.
            bool lessthanBatchSize = false;
            lock (this.workerLockObject)
            {
                lessthanBatchSize = this.logQueue.Count < Config.BatchSize;
            }

            if (lessthanBatchSize)
            {
                try
                {
                    // Runs in flush mode on the timer's thread, draining the whole queue in one
                    // pass.
                    this.flushLogQueue(true);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged here so none leaves the timer callback.
                    LogHelper.MyFatalThread(logger, () => "Throw Exception while flush log queue:", ex);
                }
            }
        }

        /// <summary>
        /// Entry point of each worker thread.
        /// </summary>
        private void flushLogQueue()
        {
            LogHelper.MyDebugThread(logger, () => "Worker thread starting...");

            try
            {
                // Returns only after this thread has taken a stop signal, or when an exception
                // ends the loop.
                this.flushLogQueue(false);

                LogHelper.MyDebugThread(logger, () => "Worker thread ended.");
            }
            catch (Exception ex)
            {
                LogHelper.MyFatalThread(logger, () => "Throw Exception: ", ex);
            }
        }

        /// <summary>
        /// ignore = true drains the queue once, up to a stop signal. ignore = false is the
        /// long-running worker loop, which ends only on a null entry.
        /// </summary>
        private void flushLogQueue(bool ignore)
        {
            // Reused on every pass and cleared after each save.
            List<AuditLogEntry> logEntries = new List<AuditLogEntry>();
            bool bRecordEnd = false;

            // Each worker thread and each flush call gets its own Worker.
            Worker worker = new Worker();

            while (!bRecordEnd)
            {
                lock (this.workerLockObject)
                {
                    // BatchSize is read again on every pass under the lock, so a changed setting
                    // applies to the next batch.
                    int nNumberOfRelease = ignore ? this.logQueue.Count : Config.BatchSize;
                    // Worker mode takes exactly BatchSize entries and only once that many are
                    // queued. With BatchSize 50 and 30 queued, nothing is taken and the worker
                    // waits; the timer flushes those 30. Flush mode takes whatever is queued.
                    // A queued stop signal is taken at once, with the entries before it.
                    if (this.logQueue.Count > 0 &&
                        (this.logQueue.Count >= nNumberOfRelease || (!ignore && this.logQueue.Contains(null))))
                    {
                        if (ignore)
                        {
                            LogHelper.MyDebugThread(logger, () => "Release all [" + nNumberOfRelease.ToString() + "] logs...");
                        }
                        else
                        {
                            LogHelper.MyDebugThread(logger, () => "Release one [" + nNumberOfRelease.ToString() + "] items...");
                        }

                        // Stops at the target count, an empty queue, or a stop signal.
                        while (logEntries.Count < nNumberOfRelease)
                        {
                            AuditLogEntry logEntry;

                            // Flush mode leaves a stop signal to the workers.
                            if (this.logQueue.Count <= 0 || (ignore && this.logQueue.Peek() == null))
                            {
                                break;
                            }

                            logEntry = this.logQueue.Dequeue();

                            // A null entry is the stop signal that Cleanup enqueues once per
                            // worker. The worker still saves the entries it collected before it,
                            // then leaves the outer loop; the next signal is left to another worker.
                            if (logEntry == null)
                            {
                                bRecordEnd = true;
                                break;
                            }
                            else
                            {
                                logEntries.Add(logEntry);
                            }
                        }
                    }
                }

                // Process runs outside the lock, so other threads can keep enqueuing while a batch
                // is saved.
                if (logEntries.Count > 0)
                {
                    LogHelper.MyDebugThread(logger, () => "Trying saving [" + logEntries.Count.ToString() + "] logs...");
                    bool result = worker.Process(logEntries);

                    // The buffer is emptied whatever Process returns.
                    logEntries.Clear();
                }
                else
                {
                    // Flush mode never blocks, and a worker that has just taken its stop signal
                    // does not wait again.
                    if (!ignore && !bRecordEnd)
                    {
                        LogHelper.MyDebugThread(logger, () => "Waiting for complete all pending log");

                        // Blocks until AddLogEntry, Initialize or an exiting worker calls Set;
                        // each Set releases one waiter.
                        this.flushEvent.WaitOne();

                        LogHelper.MyDebugThread(logger, () =>
                            "Wake up from waitfor flush event by new log entry added or other worker threads flush caused.");
                    }
                }

                // Flush mode makes exactly one pass, whether or not it found anything.
                if (ignore)
                {
                    return;
                }
            }

            if (bRecordEnd)
            {
                LogHelper.MyDebugThread(logger, () => "All logs completed. Bye!");

                // Wakes a worker still waiting, since two close Sets may release only one.
                this.flushEvent.Set();
            }
        }

        #endregion

        #region Deconstructor/Dispose

        /// <summary>
        /// Finalizes an instance of the <see cref="Manager" /> class.
        /// 解構子.
        /// </summary>
        ~Manager()
        {
            // Runs only when Dispose was not called, since Dispose suppresses finalization.
            this.Cleanup();
        }

        /// <summary>
        /// 執行應用程式定義的工作，釋放或重設非受控資源相關聯的工作。
        /// </summary>
        public void Dispose()
        {
            this.Cleanup();

            // Cleanup has already run, so the finalizer must not repeat it.
            GC.SuppressFinalize(this);
        }

        private void Cleanup()
        {
            try
            {
                // Due time 0 with an infinite period fires one last callback now and stops further
                // ticks.
                if (this.flushTimer != null)
                {
                    this.flushTimer.Change(0, Timeout.Infinite);
                }

                int i;
                // One null per worker thread, each followed by a Set, so every worker can take
                // exactly one stop signal.
                for (i = 0; i < this.workerThreads.Count; i++)
                {
                    this.AddLogEntry(null);
                }

                // Waits for each worker to save the entries it collected and leave its loop.
                for (i = 0; i < this.workerThreads.Count; i++)
                {
                    this.workerThreads[i].Join();
                }

                this.workerThreads.Clear();
            }
            catch (Exception ex)
            {
                // Errors are logged and cleanup goes on to the final flush below.
                logger.Fatal("Throw Exception: ", ex);
            }

            try
            {
                // Saves, on the calling thread, whatever is still queued after the workers stop;
                // flush mode stops at any leftover null.
                this.flushLogQueue(true);
            }
            catch (Exception ex)
            {
                logger.Fatal("Throw Exception while flush log queue: ", ex);
            }
        }

        #endregion
    }
}
