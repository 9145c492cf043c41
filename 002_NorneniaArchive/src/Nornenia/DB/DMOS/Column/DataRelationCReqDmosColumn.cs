using Nornenia.Audit.Old.DMOS.Column.Enums;
using Nornenia.DB.Exceptions;
using Nornenia.DB;
using Nornenia.DB.Column;
using Nornenia.Archive.Config;

namespace Nornenia.DB.DMOS.Column
{
}
