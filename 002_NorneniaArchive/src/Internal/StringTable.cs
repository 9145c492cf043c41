namespace Nornenia.Archive.Internal
{
    /// <summary>
    /// The assembly's hidden string table. Its entries are not part of the sources, so every entry
    /// reads as empty.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }
    }
}
