/*
 * Describes a named database column with two length values and nullability, adding these to the
 * DbType, display name and length kind held by ColumnType.
 */
using System;
using System.Data;
using Nornenia.DB;

namespace Nornenia.Archive.Config
{
  [Serializable]
  public class Column : ColumnType
  {
    public string colName;
    
    public int len1;
    
    public int len2;
    
    public bool nullAble;

    public Column(DbType type, string guiName, LenType lenType, string colName, int len1, int len2, bool nullAble) : base(type, guiName, lenType)
    {
      this.colName = colName;
      this.len1 = len1;
      this.len2 = len2;
      this.nullAble = nullAble;
    }

    public override string ToString()
    {
      // For example colName "id" with guiName "Int" gives "id Int".
      return $"{this.colName} {base.ToString()}";
    }
  }
}
