/*
 * Bit flags selecting what a unit creation builds, tested by extension methods and a helper that
 * each check whether every bit of the given flag is set.
 */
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
    CreateHistory = 8,
    // The features of an archive unit (UnitConfigurator.Create and the unit editor's AddFeature/Features).
    [EnumMember]
    normal = 0,
    /// <summary>
    /// Values from here on are hexadecimal powers of two, so each occupies its own bit apart from
    /// the four creation flags.
    /// </summary>
    [EnumMember]
    AUWithoutPrefix = 0x10,
    [EnumMember]
    Thumbnails = 0x20,
    [EnumMember]
    EForms = 0x40,
    [EnumMember]
    SAP = 0x80,
    [EnumMember]
    SAP_ERPatNORNENIA = 0x100,
    [EnumMember]
    SAP_ERPatNORNENIA_Only = 0x200,
    [EnumMember]
    NorneniaLocalStorage = 0x400,
    [EnumMember]
    NORNENIA4_Basic = 0x800,
    [EnumMember]
    cyroRelFlatAU = 0x1000,
    [EnumMember]
    DocHash = 0x2000,
    [EnumMember]
    HybridStore = 0x4000,
    [EnumMember]
    AttachmentSplit = 0x8000
  }

  public static class UnitCreationOptionsExtensions
  {
    /// <summary>
    /// Flags combine, so with c = CreateDocUnit | CreateLookups (5), 5 &amp; 1 = 1 and the result
    /// is true.
    /// </summary>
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

    /// <summary>
    /// A combined option needs all its bits present; normal (0) always returns true, since anything
    /// &amp; 0 equals 0.
    /// </summary>
    public static bool HasOption(UnitCreationOptions options, UnitCreationOptions option)
    {
      return (options & option) == option;
    }
  }
}
