using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive.Config
{
  [DataContract]
  [Flags]
  public enum UnitCreationOptions
  {
    [EnumMember]
    CreateDocUnit = 1,
    [EnumMember]
    CreateLinkUnit = 2,
    [EnumMember]
    CreateLookups = 4,
    [EnumMember]
    CreateHistory = 8
  }

  public static class UnitCreationOptionsExtensions
  {
    public static bool IsCreateDocUnit(this UnitCreationOptions c)
    {
      return (c & UnitCreationOptions.CreateDocUnit) == UnitCreationOptions.CreateDocUnit;
    }

    public static bool IsCreateLinkUnit(this UnitCreationOptions c)
    {
      return (c & UnitCreationOptions.CreateLinkUnit) == UnitCreationOptions.CreateLinkUnit;
    }

    public static bool IsCreateLookups(this UnitCreationOptions c)
    {
      return (c & UnitCreationOptions.CreateLookups) == UnitCreationOptions.CreateLookups;
    }

    public static bool IsCreateHistory(this UnitCreationOptions c)
    {
      return (c & UnitCreationOptions.CreateHistory) == UnitCreationOptions.CreateHistory;
    }
  }

  internal class UnitCreationOptionsHelper
  {
    public UnitCreationOptionsHelper()
    {
    }

    public static bool HasOption(UnitCreationOptions options, UnitCreationOptions option)
    {
      return (options & option) == option;
    }
  }
}
