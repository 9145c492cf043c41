/*
 * Cycles through a shared static list of job ids, handing them out round-robin from a stored
 * position.
 */
using Nornenia.Archive.HybridStore;
using System.Collections.Generic;

namespace Nornenia.Archive
{
  public class JobScheduler
  {
    private static int[] list = new int[0];
    private static int index = 0;

    public static void SetJobId(int[] list)
    {
      JobScheduler.list = list;
      index = 0;
    }

    public static void ResetCurrentJobId()
    {
      index = 0;
    }

    public static int GetNextId()
    {
      // An empty list throws here; after the last id, index wraps to 0, so {7, 9} yields 7, 9, 7.
      int id = list[index];
      index = index < list.Length - 1 ? index + 1 : 0;

      return id;
    }

    public static List<int> GetAllJobIds()
    {
      return new List<int>(list);
    }
  }
}
