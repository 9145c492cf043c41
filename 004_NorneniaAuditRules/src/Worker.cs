using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Nornenia.Audit.Config;

namespace Nornenia.Audit.Rules
{
    /// <summary>
    /// 稽核規則處理: hands a batch of entries to the actions of every rule book that matches them.
    /// </summary>
    public class Worker
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Worker));

        /// <summary>
        /// The actions this worker has created, by type name.
        /// </summary>
        private readonly Dictionary<string, IRuleAction> actions = new Dictionary<string, IRuleAction>();

        /// <summary>
        /// Runs the actions of each rule book, in their order, on the entries the book matches. An
        /// action that fails or returns false ends its book's chain.
        /// </summary>
        /// <returns>true when every action that ran succeeded</returns>
        public bool Process(List<AuditLogEntry> logEntries)
        {
            bool result = true;

            foreach (RuleBookConfiguration ruleBook in Manager.Config.RuleBooks)
            {
                // Manager's warm-up entry creates the actions but reaches none of them.
                string[] match = ruleBook.Match.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToArray();
                AuditLogEntry[] matched = logEntries
                    .Where(e => e.Action != "BATCH_INIT" && (match.Length == 0 || match.Contains(e.Action)))
                    .ToArray();

                foreach (RuleActionConfiguration actionConfig in ruleBook.Actions)
                {
                    try
                    {
                        IRuleAction action;
                        if (!this.actions.TryGetValue(actionConfig.Type, out action))
                        {
                            action = (IRuleAction)Activator.CreateInstance(Type.GetType(actionConfig.Type, true));
                            this.actions[actionConfig.Type] = action;
                        }

                        if (matched.Length > 0 && !action.HandleBatch(matched, actionConfig))
                        {
                            result = false;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.MyErrorThread(logger, () => string.Format("Rule book {0}, action {1} failed:", ruleBook.Name, actionConfig.Name), ex);
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
