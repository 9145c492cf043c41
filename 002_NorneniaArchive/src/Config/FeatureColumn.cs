/*
 * Ties column names to a table type and the unit creation option that covers them, with a helper
 * that builds one entry per name.
 */
using System.Collections.Generic;
using Nornenia.DB;

namespace Nornenia.Archive.Config
{
  [System.Diagnostics.DebuggerDisplay("ColumnName:{ColumnName} TableType:{TableType} CoveredByFeature:{CoveredByFeature}")]
  public struct FeatureColumn
  {
    public string ColumnName;
    public TableType TableType;
    public UnitCreationOptions CoveredByFeature;

    public FeatureColumn(string columnName, TableType tableType, UnitCreationOptions option)
    {
      ColumnName = columnName;
      TableType = tableType;
      CoveredByFeature = option;
    }

    public static List<FeatureColumn> CreateFeatureColumns(string[] columnNames, TableType tableType, UnitCreationOptions option)
    {
      // Keeps input order and gives every entry the same tableType and option; a null array makes
      // Select throw ArgumentNullException.
      return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(columnNames, c => new FeatureColumn(c, tableType, option)));
    }
  }
}
