/*
 * Holds a column's DbType, display name and length kind; it is the base of Column and renders as
 * the display name alone.
 */
using System;
using System.Data;
using Nornenia.DB;

namespace Nornenia.Archive.Config
{
  [Serializable]
  public class ColumnType
  {
    public string guiName;
    
    public LenType lenType;
    
    public DbType type;

    public ColumnType(DbType type, string guiName, LenType lenType)
    {
      this.type = type;
      this.guiName = guiName;
      this.lenType = lenType;
    }

    public override string ToString()
    {
      return this.guiName;
    }
  }
}
