using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Nornenia.SAP
{
    /// <summary>
    /// Simple pair of a name and a type
    /// </summary>
    public class NameType
    {
        /// <summary>   The name of the property </summary>
        public string Name;
        /// <summary>   The NORNENIA type - as defined by SapTypes </summary>
        public string Type;

        /// <summary>
        /// Textual representation of this object - used for 
        /// logging and debugging.
        /// </summary>
        /// <returns>combined name and type</returns>
        public override string ToString()
        {
            return string.Format("{0}|{1}",
                string.IsNullOrEmpty(Name) ? "<no name>" : Name,
                string.IsNullOrEmpty(Type) ? "<no type>" : Type);
        }
    }


    public static class NameTypePredefined
    {
        /// <summary>
        /// Copies only the name and the type into a new AUField.
        /// </summary>
        public static AUField ToAuField(this NameType nt)
        {
            return new AUField(nt.Name, nt.Type);
        }

        /// <summary>
        /// Special property read through ExtractSpecial, not stored as a normal property; by its
        /// name it holds a number of months.
        /// </summary>
        public static readonly NameType ExRetentionTime =
            new NameType() { Name = "EX:RetentionTimeMonths", Type = "NUMBER" };

        public const string PrefixEx = "EX:";

        /// <summary>
        /// Finds the first entry whose name matches, ignoring case, removes it from the list and
        /// returns its value converted to T. The entry is removed even when its value is empty, so
        /// it never reaches the normal property handling. Returns defaultValue when the name is
        /// missing or the value converts to null or DBNull. For example, with Value "36" and Type
        /// "NUMBER" and T int, the result is 36 when SapTypes gives a numeric value.
        /// Convert.ChangeType throws if the value cannot be turned into T.
        /// </summary>
        internal static T ExtractSpecial<T>(string name, ref List<NameValueType> list, T defaultValue)
        {
            // Only the first match is taken; any later duplicates stay in the list.
            int i = list.FindIndex(f => string.Equals(f.Name, name, StringComparison.InvariantCultureIgnoreCase));
            if (i < 0)
                return defaultValue;

            NameValueType nvt = list[i];
            list.RemoveAt(i);
            var dbnull = SapTypes.CreateForNornenia(nvt.Value, nvt.Type);
            if (dbnull == null || dbnull == DBNull.Value)
                return defaultValue;

            return (T)Convert.ChangeType(dbnull, typeof(T));
        }
    }

    /// <summary>
    /// Encapsulates a name/value/type triple. Used to transfer typed properties,
    /// whithout knowing how the types are represented internally to NORNENIA
    /// </summary>
    public class NameValueType
    {
        /// <summary>   Name of the property  </summary>
        public string Name = "";
        /// <summary>   String converted value. Conversion is done using SapTypes  </summary>
        public string Value = "";
        /// <summary>   Type of the NORNENIA property as defined in SapTypes </summary>
        public string Type = "";

        /// <summary>
        /// Public parameterless constructor needed for XML serialization; all fields start as empty
        /// strings, not null.
        /// </summary>
        public NameValueType()
        {
        }

        public NameValueType(string name, string val, string type)
        {
            Name = name;
            Value = val;
            Type = type;
        }

        /// <summary>
        /// Textual representation of this object - used for 
        /// logging and debugging.
        /// </summary>
        /// <returns>combined name, type and value</returns>
        public override string ToString()
        {
            // Empty or null parts are shown as placeholders so missing values stay visible in
            // logs.
            return string.Format("{0}|{1}|{2}",
                string.IsNullOrEmpty(Name) ? "<no name>" : Name,
                string.IsNullOrEmpty(Value) ? "<no value>" : Value,
                string.IsNullOrEmpty(Type) ? "<no type>" : Type);
        }
    }

    /// <summary>
    /// Updates a document in NORNENIA
    /// </summary>
    public class UpdateDoc
    {
        /// <summary>   Identification the documents to be updated </summary>
        public string Sapdocid;

        /// <summary>   Collection of properties to be updated </summary>
        [XmlElement(ElementName = "NameValueTypeTab")]
        public List<NameValueType> Properties;

        /// <summary>
        /// Needed by the XML serializer; leaves Properties null.
        /// </summary>
        public UpdateDoc()
        {
        }

        public UpdateDoc(string Sapdocid, List<NameValueType> Properties)
        {
            this.Sapdocid = Sapdocid;
            this.Properties = Properties;
        }
    }

    /// <summary>
    /// Identifies the document and an error, if it occurs
    /// </summary>
    public class UpdateResult
    {
        /// <summary>   Identifies the document whos processing is reported      </summary>
        public string Sapdocid;
        /// <summary>   gets or sets an error message. </summary>
        public string Error;
        /// <summary>   Gets or sets a long error. </summary>
        public string LongError;

        public UpdateResult()
        {
        }

        public UpdateResult(string Sapdocid, string Error, string LongError)
        {
            this.Sapdocid = Sapdocid;
            this.Error = Error;
            this.LongError = LongError;
        }
    }

    /// <summary>
    /// Meta information for the UpdateType Service.
    /// </summary>
    public class AUField
    {
        public string Name;
        public string Type;

        public AUField(string Name, string Type)
        {
            this.Name = Name;
            this.Type = Type;
        }

        public AUField()
        {
        }
    }

    /// <summary>
    /// Meta information for the WFType Service.
    /// </summary>
    public class WFField
    {
        public string Name;
        public string Type;

        public WFField(string Name, string type)
        {
            this.Name = Name;
            this.Type = type;
        }

        /// <summary>
        /// Stores the type by its ToString text, so it matches the string form used elsewhere.
        /// </summary>
        public WFField(string Name, SapType type)
        {
            this.Name = Name;
            this.Type = type.ToString();
        }

        /// <summary>
        /// Parameterless constructor required for XML serialization.
        /// </summary>
        public WFField()
        {
        }
    }

    /// <summary>
    /// Defines all information about a document to be archived
    /// </summary>
    public class P2E_Imp
    {
        /// <summary>   SAP Client/Mandant  </summary>
        public string Mandant;
        /// <summary>   NORNENIA Repository where the property definitions live </summary>
        public string Repository;
        /// <summary>   SAP archive information: SAP Object Name </summary>
        public string Sapobject;
        /// <summary>   SAP archive information: SAP Archive object name </summary>
        public string Archiveobject;
        /// <summary>   SAP archive information: SAP Object type    </summary>
        public string ObjectId;
        /// <summary>   SAP archive information: SAP archive document id  </summary>
        public string Sapdocid;
        /// <summary>   SAP archive information: SAP Date  </summary>
        public string Doccreationdate;
        /// <summary>   SAP archive information: Document type, like pdf   </summary>
        public string Techtype;
        /// <summary>   SAP archive information: SAP Date  </summary>
        public string Doccreationtime;
        /// <summary>   Collection of property values  </summary>
        [XmlElement(ElementName = "NameValueTypeTab")]
        public List<NameValueType> Properties;

        /// <summary>
        /// Parameterless constructor required for XML serialization; Properties stays null until
        /// set.
        /// </summary>
        public P2E_Imp()
        {
        }
    }
}
