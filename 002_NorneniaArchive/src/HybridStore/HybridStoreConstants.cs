/*
 * Holds one fixed GUID, UNIT_ID, as a shared static field.
 */
using System;

namespace Nornenia.Archive.HybridStore
{
  public class HybridStoreConstants
  {
    public static Guid UNIT_ID = new Guid("BEB99839-9EB9-4DF8-9F13-E480712E6E3B");
  }
}
