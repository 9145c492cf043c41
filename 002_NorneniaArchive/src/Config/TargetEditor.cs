using System.Windows.Forms;
using System.Xml.Serialization;
using Nornenia.Match.Licence;
using Nornenia.Match;
using Nornenia.Archive.Plugins;

namespace Nornenia.Archive.Config
{
}
