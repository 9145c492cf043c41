/*
 * Holds a computed column's expression text and whether it is persisted, both fixed at
 * construction through get-only properties.
 */
using System;

namespace Nornenia.DB
{
    [Serializable]
    public class ComputedColumnSpecification
    {
        public ComputedColumnSpecification(string computedColumnExpression, bool isPersisted)
        {
            ComputedColumnExpression = computedColumnExpression;
            IsPersisted = isPersisted;
        }

        public string ComputedColumnExpression { get; }
        public bool IsPersisted { get; }
    }
}
