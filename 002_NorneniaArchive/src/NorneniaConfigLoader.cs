using Nornenia.Config;

namespace Nornenia.Archive
{
    /// <summary>
    /// Binds the loader to NorneniaConfigSection; the parameterless form uses a fixed path from the
    /// string table.
    /// </summary>
    public class NorneniaConfigLoader : NorneniaConfigLoader<NorneniaConfigSection>
    {
        public NorneniaConfigLoader()
            : base(Internal.StringTable.Get(1738))
        {
        }

        public NorneniaConfigLoader(string appSettingsJsonPath)
            : base(appSettingsJsonPath)
        {
        }
    }
}
