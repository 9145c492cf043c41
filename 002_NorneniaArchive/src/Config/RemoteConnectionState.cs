/*
 * Two outcomes of a remote connection attempt: Failed or Sucessful.
 */
namespace Nornenia.Archive.Config
{
  public enum RemoteConnectionState
  {
    Failed,
    Sucessful,
  }
}
