using System;
using System.Reflection;
using System.Windows.Forms;
using Nornenia.Archive.API.Results;
using Nornenia.Archive.Config;
using Nornenia.Archive.Exceptions;
using Nornenia.Archive.Plugins;
using Nornenia.Archive.UI.Preview;
using Nornenia.Audit.Old;
using Nornenia.Converters;
using NorneniaDB;
using NorneniaFileInterface;
using PAMFILTERINGLib;

namespace Nornenia.Archive.Config
{
  public class TableModel
  {
    //per regenerare guidi c#:Tools-->Crea GUID:scegli Registry format
    public static readonly Guid DocumentUnitId = new Guid("c85b65a9-9ea6-4c10-9907-a01a11b10d18");
    
    public static readonly Guid LinkUnitId = new Guid("ff06880c-0e0c-4e9d-9180-bca3dcc72b80");

    public static readonly Guid LookupId = new Guid("4f3a6eb2-b63b-4e82-8767-f5fa76c2e2d6");

    public static readonly Guid OldDocumentUnitId = new Guid("ce0a8fc3-c318-41f3-a45f-c6813aa91492");
   
    /// <summary>
    /// Ritorna TRUE se il tipo di tabella in input ha bisogno di uno storico da popolare.
    /// </summary>
    /// <param name="tableType"></param>
    /// <returns>[TRUE] se tabella storico da popolare, [FALSE] altrimenti.</returns>
    public static bool NeedHistory(TableType? tableType)
    {
      // Matches by member name: the table type counts as history when a HistoryType member has the
      // same name as it.
      var isHistoryAlone = Enum.IsDefined(typeof(HistoryType), tableType.ToString()); // controllo che tablename sia 'history', solo 'history'
      // A null table type always returns false. HistoryId and LocationHistory are history tables
      // even without a matching HistoryType name.
      return tableType != null && (isHistoryAlone || tableType == TableType.HistoryId || tableType == TableType.LocationHistory);
    }

    /// <summary>
    /// Restituisce una TRUE se la tabella in input ha bisogno di un metodo esterno a quelli di NORNENIA per popolarsi.
    /// </summary>
    /// <returns> [TRUE] se tabella esterna, [FALSE] altrimenti. </returns>
    public static bool NeedExternalMethod(TableType? tableType)
    {
      // Only Custom and SavedSearch need an external method; null returns false.
      return tableType == TableType.Custom || tableType == TableType.SavedSearch;
    }
  }
}
