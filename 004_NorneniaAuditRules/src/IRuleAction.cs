using Nornenia.Audit.Config;

namespace Nornenia.Audit.Rules
{
    /// <summary>
    /// 稽核規則動作: what a rule book does with the entries it matches. Worker creates the
    /// implementation named by each RuleActionConfiguration.
    /// </summary>
    public interface IRuleAction
    {
        bool Handle(AuditLogEntry logEntry, RuleActionConfiguration actionConfig);

        bool HandleBatch(AuditLogEntry[] logEntries, RuleActionConfiguration actionConfig);
    }
}
