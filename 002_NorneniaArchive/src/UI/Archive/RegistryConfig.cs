using Microsoft.Win32;
using Nornenia.Match.Licence;

namespace Nornenia.Archive.UI.Archive
{
}
