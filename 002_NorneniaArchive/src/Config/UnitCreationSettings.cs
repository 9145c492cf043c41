/*
 * Serializable settings for creating a unit: a table prefix defaulting to "data" and option flags
 * that start as normal (0).
 */
using System;

namespace Nornenia.Archive.Config
{
  [System.Serializable]
  [System.Runtime.Serialization.DataContract]
  public class UnitCreationSettings
  {
    [System.Runtime.Serialization.DataMember]
    public string TablePrefix { get; set; } = "data";

    public UnitCreationSettings()
    {
    }

    [System.Runtime.Serialization.DataMember]
    public UnitCreationOptions UnitCreationOptions { get; set; }
  }
}
