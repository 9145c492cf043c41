using Nornenia.Archive;
using Xunit;

namespace Nornenia.Tests
{
    public class RetentionTests
    {
        [Fact]
        public void JobScheduler_CyclesItsIdsAndRestartsOnReset()
        {
            JobScheduler.SetJobId(new[] { 3, 5, 7 });
            Assert.Equal(new[] { 3, 5, 7, 3, 5 }, new[] { JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId(), JobScheduler.GetNextId() });

            JobScheduler.ResetCurrentJobId();
            Assert.Equal(3, JobScheduler.GetNextId());
            Assert.Equal(new[] { 3, 5, 7 }, JobScheduler.GetAllJobIds());
        }
    }
}
