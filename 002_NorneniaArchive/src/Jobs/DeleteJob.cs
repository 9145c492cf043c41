/*
 * Deletes archive documents that match a configured search, in two passes: first over the unit's
 * main index table, then over its version table. Run connects to the archive and rejects searches
 * that are empty or match every document. It then loads an optional list of excluded document ids,
 * and for each pass FetchDocuments selects a block of DOBIDs and PurgeList purges those not
 * excluded. Init must run before Run because it supplies the settings, job description and job
 * manager. The error counter, the progress object and the highest skipped id per table are shared
 * across these methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using log4net;
using Nornenia.Archive.API;
using Nornenia.DB;
using Nornenia.DB.DBAccess;
using Nornenia.Utils;


namespace Nornenia.Archive.Jobs
{
    [JobInfo("NORNENIA DeleteJob", "management-jobs.html#nornenia-deletejob")]
    public class DeleteJob : Job, IJobProgress
    {
        /// <summary>
        /// Replaced in Init by a logger whose name includes the job name.
        /// </summary>
        private ILog log = LogManager.GetLogger("DeleteJob");
        private DeleteJobProgress progress;

        public class DeleteJobSettings
        {
            public short ArchiveId;
            public short UnitId;
            public List<SearchParam> Search;
            public int BlockSize;
            public string ExcludeFiles; // File with document ids to be excluded
            public string ExcludeFilesMd5; // Md5 of ExcludeFiles
        }

        /// <summary>
        /// Null until Init reads the job's settings XML.
        /// </summary>
        private DeleteJobSettings settings = null;
        private IJobManagerForJob jobExecuter;
        /// <summary>
        /// Counts both fatal errors from Run and per-document purge errors; CanContinueWork
        /// compares it with MaxErrors.
        /// </summary>
        private int count_error = 0;
        /// <summary>
        /// Highest DOBID skipped in the main index table. It is an instance field, so it survives
        /// between Run calls on the same job object and lets a later fetch start after it.
        /// </summary>
        private string lastDocIdSkipped;
        private string lastDocIdSkippedVer;
        /// <summary>
        /// Set by FetchDocuments so that PurgeList knows which of the two skipped ids to update.
        /// </summary>
        private bool fetchedVersion;

        public DeleteJob()
        {
        }

        public void Init(JobDescription desc, IJobManagerForJob jobExecuter)
        {
            JobDesc = desc;
            this.jobExecuter = jobExecuter;
            settings = desc.ReadSettingsXML<DeleteJobSettings>(true);

            log = LogManager.GetLogger("DeleteJob.job" + desc.JobName);
        }

        public JobDescription JobDesc { get; set; }

        public int ErrorCount
        {
            get => count_error;
            set => count_error = value;
        }

        /// <summary>
        /// Every failure here throws CANCEL_SCHEDULER, which Run catches and turns into CanContinue
        /// = false.
        /// </summary>
        private void SanityCheckOfSearch(DeleteJobSettings sett)
        {
            if (sett.Search == null || sett.Search.Count == 0)
            {
                throw new DetailException(DetailException.CANCEL_SCHEDULER,
                    "Search parameters empty. We do not want to remove whole archive");
            }

            // test if search expression still allows all docs
            int allDocsCount = 0;
            foreach (SearchParam sp in sett.Search)
            {
                // A non-negated Equal whose value consists only of '%' characters, such as "%" or
                // "%%", is counted as matching every document.
                if (!sp.Not && sp.SearchOp == SearchOperator.Equal)
                {
                    if (sp.Value.ConvertValue<string>("").All(c => c == '%'))
                        allDocsCount++;
                }

                // NotNull is counted whether or not Not is set.
                if (sp.SearchOp == SearchOperator.NotNull)
                {
                    allDocsCount++;
                }
            }

            if (!string.IsNullOrEmpty(sett.ExcludeFiles))
            {
                // The hash check runs only when an MD5 was stored along with the settings; without
                // one, any exclude file content is accepted.
                if (!string.IsNullOrEmpty(sett.ExcludeFilesMd5))
                {
                    var actualMd5 = Md5Value.CreateMD5(JobManager.GetJobFilePath(JobDesc.JobId, sett.ExcludeFiles, true));
                    var expectedMd5 = new Md5Value(sett.ExcludeFilesMd5);
                    if (expectedMd5 != actualMd5)
                    {
                        throw new DetailException(DetailException.CANCEL_SCHEDULER,
                            "Check of Exclude file failed - file has been modified after saving settings");
                    }
                }
            }

            // Example: [DOBID Equal "%", X NotNull] gives 2 of 2 and is rejected, while [DOBID
            // Equal "%", Date LaterThan d] gives 1 of 2 and passes.
            if (allDocsCount == sett.Search.Count)
            {
                throw new DetailException(DetailException.CANCEL_SCHEDULER,
                    "Search parameters allows all document. We do not want to remove whole archive");
            }
        }

        public bool Run()
        {
            try
            {
                var paa = NorneniaArchiveAccessInt.ConnectConfiguration(JobDesc.AppConfig).Connect(jobExecuter.JobUser,
                    Environment.MachineName, ProcessCodes.DeleteJob);

                SanityCheckOfSearch(settings);

                progress = new DeleteJobProgress();

                HashSet<string> excludeDocIds = null;
                if (!string.IsNullOrEmpty(settings.ExcludeFiles))
                {
                    excludeDocIds = new HashSet<string>();
                    string jobFile = JobManager.GetJobFilePath(JobDesc.JobId, settings.ExcludeFiles, true);
                    using (StreamReader sr = File.OpenText(jobFile))
                    {
                        string excl;
                        while ((excl = sr.ReadLine()) != null)
                        {
                            // A line that parses as an EID contributes only its DocID, and any
                            // other line is stored verbatim; PurgeList compares both forms against
                            // eid.DocID.
                            EID eid = EID.TryParse(excl);
                            if (eid != null)
                                excludeDocIds.Add(eid.DocID);
                            else
                                excludeDocIds.Add(excl);
                        }
                    }
                }

                int count = 0;
                // CanContinue is an auto-property that starts false, so nothing is fetched or
                // purged unless it has been set to true beforehand.
                if (CanContinueWork())
                {
                    // Delete documents found in the index first
                    List<EID> delListInd = FetchDocuments(paa, false);
                    count += PurgeList(paa, delListInd, excludeDocIds);
                }
                
                if (CanContinueWork())
                {
                    // Then delete documents found in the version index
                    List<EID> delListVerInd = FetchDocuments(paa, true);
                    count += PurgeList(paa, delListVerInd, excludeDocIds);
                }

                jobExecuter.Log(JobDesc.JobId, LogType.Summary, Localizer.LSTR_TotalPurgedDocuments,
                    string.Format(Localizer.LSTR_TotalPurgedDocuments2, count, GetProgress()));

                // Returns true only when this run purged no document.
                return count == 0;
            }
            catch (DetailException de)
            {
                count_error++;
                jobExecuter.LogError(JobDesc.JobId, count_error, JobDesc.Processed, null, de.ErrorCode, de.Message);
                if (de.ErrorCode == DetailException.CANCEL_SCHEDULER)
                    CanContinue = false;
                return false;
            }
            catch (Exception ex)
            {
                count_error++;
                jobExecuter.LogError(JobDesc.JobId, count_error, JobDesc.Processed, null, ex.GetType().Name, ex.ToString());
                return false;
            }
            finally
            {
                // Cleared after the summary has been logged with the final counts, so GetProgress
                // returns null outside Run.
                progress = null;
            }
        }

        private List<EID> FetchDocuments(INorneniaArchive paa, bool version)
        {
            int location = paa.Location;
            short aid = settings.ArchiveId, uid = settings.UnitId;
            var t = paa.GetTableName(settings.ArchiveId, settings.UnitId);
            string table = version ? t.DescV : t.Desc;

            List<EID> delList = new List<EID>();

            using (var dbc = paa.GetDbConnection(settings.ArchiveId))
            {
                var fromDb = dbc.ReadTableColums(null, table);

                var search = new List<SearchParam>(settings.Search);
                fetchedVersion = version;
                // Example: with BlockSize 3 and documents A, B, C, D where B is excluded, a run
                // fetches A, B, C, purges A and C and records B; the next run adds DOBID LaterThan
                // B and fetches D.
                string lastSkipped = version ? lastDocIdSkippedVer : lastDocIdSkipped;
                if (!string.IsNullOrEmpty(lastSkipped))
                {
                    // reduce result set - do not get all if I can do condition in sql
                    search.Add(new SearchParam("DOBID", false, SearchOperator.LaterThan, lastSkipped));
                }
                // Only DOBID is selected, ordered by DOBID; a BlockSize of zero or less is passed
                // as -1.
                using (var cmd = NorneniaDBCommandBuilder.SelectCommand(dbc, null, new[] { "DOBID" }, "DOBID", table,
                    search.ToArray(), fromDb, 0, settings.BlockSize > 0 ? settings.BlockSize : -1))
                {
                    using (var r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var docid = r.GetString(0);
                            delList.Add(new EID(location, aid, uid, docid));
                        }
                    }
                }
            }

            return delList;
        }

        private bool CanContinueWork()
        {
            // An error count equal to MaxErrors still allows work. With MaxErrors 3, work stops
            // only after the fourth error.
            return CanContinue && count_error <= JobDesc.MaxErrors;
        }

        private int PurgeList(INorneniaArchive paa, IList<EID> delList, HashSet<string> excludeDocIds)
        {
            int count = 0;
            foreach (EID eid in delList)
            {
                progress.Current = eid;
                // The exclusion test comes before CanContinueWork, so skips and the skipped id are
                // still recorded after work has stopped.
                if (excludeDocIds != null)
                {
                    if (excludeDocIds.Contains(eid.DocID))
                    {
                        log.InfoFormat("Skipping {0}", eid);
                        // Set only on skips, never on deletes. Because the list is ordered by
                        // DOBID, this is the highest skipped id so far. Each index keeps its own
                        // skipped id.
                        if (fetchedVersion)
                            lastDocIdSkippedVer = eid.DocID;
                        else
                            lastDocIdSkipped = eid.DocID;
                        progress.Skipped++;
                        continue;
                    }
                }

                // Once work has stopped, the remaining entries are iterated without being purged.
                if (CanContinueWork())
                {
                    try
                    {
                        paa.Purge(eid);
                        count++;
                        progress.Deleted++;
                        // Only successful purges are counted; this sum becomes the return value
                        // and feeds Run's total.
                        JobDesc.Processed++;
                    }
                    catch (HsmException hsmEx)
                    {
                        // A failure on one document is logged with its text EID, and the loop goes
                        // on until the error limit is passed.
                        count_error++;
                        progress.Errors++;
                        jobExecuter.LogError(JobDesc.JobId, count_error, JobDesc.Processed, eid.TextEid,
                            hsmEx.HsmErrorCodeText, hsmEx.Message);
                    }
                    catch (Exception ex)
                    {
                        count_error++;
                        progress.Errors++;
                        jobExecuter.LogError(JobDesc.JobId, count_error, JobDesc.Processed, eid.TextEid, ex.GetType().Name,
                            ex.ToString());
                    }
                }
            }

            return count;
        }

        public string GetProgress()
        {
            // Returns null when no run is in progress.
            return progress?.ToJSON();
        }

        public bool CanContinue { get; set; }
    }
}
