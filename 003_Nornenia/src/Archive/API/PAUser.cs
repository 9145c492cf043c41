/*
 * Immutable record of a user identified by Id, Name and TenantId. Equality, hashing and ordering
 * all use those same three fields, so a user behaves the same as a dictionary key, in a set or in
 * a sorted list. The == operator handles shared references and nulls, then hands off to the typed
 * Equals.
 */
using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive.API
{
    [Serializable, DataContract]
    public class PAUser : IComparable<PAUser>, IEquatable<PAUser>
    {
        public PAUser(Int32 id, String name, Int32 tenantId)
        {
            this.Id = id;
            this.Name = name;
            this.TenantId = tenantId;
        }

        public Int32 Id { get; }

        public String Name { get; }

        public Int32 TenantId { get; }

        /// <summary>
        /// Only Id is checked, so any user with Id 0 is invalid whatever its name or tenant.
        /// </summary>
        public Boolean IsValid => (this.Id != 0);

        public override String ToString()
        {
            return $"{Name} ({Id} - {TenantId})";
        }

        public override Int32 GetHashCode()
        {
            Int32 result = (this.Id.GetHashCode() ^ this.TenantId.GetHashCode());
            // A null Name adds nothing to the hash. This matches Equals, where two null names
            // count as equal.
            if (this.Name != null) result ^= this.Name.GetHashCode();
            return result;
        }

        public override Boolean Equals(Object obj)
        {
            return this.Equals(obj as PAUser);
        }

        #region IComparable<PAUser> Members

        /// <summary>
        /// Compares by Name, then ID, then tenant ID.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public Int32 CompareTo(PAUser other)
        {
            // Any instance sorts after null.
            if (other == null) return 1;

            // String.Compare is culture-sensitive and places a null Name before any non-null one.
            Int32 result = String.Compare(this.Name, other.Name);

            if (result != 0) return result;
            result = this.Id.CompareTo(other.Id);

            if (result != 0) return result;
            result = this.TenantId.CompareTo(other.TenantId);

            return result;
        }

        #endregion

        #region IEquatable<PAUser> Members

        public Boolean Equals(PAUser other)
        {
            // The cast to Object avoids calling the overloaded ==, which would call Equals again.
            if ((Object)other == null) return false;
            if (Object.ReferenceEquals(other, this)) return true;

            return this.Id == other.Id && this.TenantId == other.TenantId && String.Equals(this.Name, other.Name);
        }

        #endregion

        public static Boolean operator ==(PAUser a, PAUser b)
        {
            if (Object.ReferenceEquals(a, b)) return true;
            if ((Object)a == null || (Object)b == null) return false;
            return a.Equals(b);
        }

        public static Boolean operator !=(PAUser a, PAUser b)
        {
            return !(a == b);
        }

        public const String SysRoot = "root@ip";
        public const String SysJobs = "sysjobs@ip";
        public const String SysCold = "syscold@ip";
        public const String SysConverter = "sysconverter@ip";
    }
}
