using System;
using Nornenia.Audit.Config;

namespace Nornenia.Audit.Rules
{
    /// <summary>
    /// Rule Action 基礎類別
    /// </summary>
    public abstract class RuleActionBase : IRuleAction
    {
        #region Public Methods

        /// <summary>
        /// 負責進行處理的方法，該方法的回傳值會指示稽核記錄是否被繼續步驟中的其他 RuleAction 處理
        /// </summary>
        /// <param name="logEntry">稽核記錄資料實體</param>
        /// <param name="actionConfig">稽核規則動作設定資料實體</param>
        /// <returns>處理成功則回傳為 true, 失敗則為 false</returns>
        public abstract bool Handle(AuditLogEntry logEntry, RuleActionConfiguration actionConfig);

        /// <summary>
        /// 負責進行批次處理的方法，該方法的回傳值會指示稽核記錄是否被繼續步驟中的其他 RuleAction 處理
        /// </summary>
        /// <param name="logEntries">稽核記錄資料實體集合</param>
        /// <param name="actionConfig">稽核規則動作設定資料實體</param>
        /// <returns>處理成功則回傳為 true, 失敗則為 false</returns>
        public virtual bool HandleBatch(AuditLogEntry[] logEntries, RuleActionConfiguration actionConfig)
        {
            bool result = true;

            foreach (var logEntry in logEntries)
            {
                // &= does not short-circuit, so every entry is handled even after a failure. An
                // empty array returns true.
                result &= this.Handle(logEntry, actionConfig);
            }
            
            return result;
        }

        #endregion
    }
}
