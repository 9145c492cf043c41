/*
 * Stores an identity column's seed and increment; the constructor takes increment first, then
 * seed.
 */
using System;

namespace Nornenia.DB
{
    [Serializable]
    public class IdentitySpecification
    {
        public IdentitySpecification(int increment, int seed)
        {
            Increment = increment;
            Seed = seed;
        }

        public int Increment { get; }
        public int Seed { get; }
    }
}
