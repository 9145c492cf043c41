namespace Nornenia.Archive.Internal
{
    /// <summary>
    /// The assembly's hidden string table. Its entries are not part of the sources, so every entry
    /// reads as absent (null): callers fall back to their defaults.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return null;
        }
    }
}
