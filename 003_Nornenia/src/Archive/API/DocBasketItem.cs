/*
 * Holds the data for one entry in a user's document basket as a plain mutable object. Every
 * property reads and writes its own backing field with no checks, so the object enforces no rules
 * on its values.
 */
using System;
using System.Collections.Generic;

namespace Nornenia.Archive.API
{
    /// <summary>
    /// This is the object that is added to a users doc basket.
    /// </summary>
    public class DocBasketItem
    {
        private int _docBasketItemId;
        private string _eId;
        private string _displayName;
        private string _breadCrumb;
        private string _uri;
        /// <summary>
        /// A 16-bit count, so it only holds values up to 32767; ContentCount exposes it as Int16,
        /// the same type.
        /// </summary>
        private short _contentCount;
        private Boolean _deleted;
        /// <summary>
        /// Left at DateTime.MinValue unless a value is assigned.
        /// </summary>
        private DateTime _creationDate;
        /// <summary>
        /// Stays null until assigned. The setter stores the caller's dictionary reference, so later
        /// changes to that dictionary show through this property.
        /// </summary>
        private Dictionary<string, string> _properties;
        /// <summary>
        /// Nullable, unlike DocBasketItemId, so null stands for no value rather than zero.
        /// </summary>
        private int? _workflowID;
        private string _comment;

        /// <summary>
        /// Sets no fields, so strings and Properties start null and Deleted starts false.
        /// </summary>
        public DocBasketItem()
        {
        }

        public int DocBasketItemId
        {
            get { return _docBasketItemId; }
            set { _docBasketItemId = value; }
        }

        public string EID
        {
            get { return _eId; }
            set { _eId = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string BreadCrumb
        {
            get { return _breadCrumb; }
            set { _breadCrumb = value; }
        }

        public string URI
        {
            get { return _uri; }
            set { _uri = value; }
        }

        public Int16 ContentCount
        {
            get { return _contentCount; }
            set { _contentCount = value; }
        }

        public Boolean Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        public DateTime CreationDate
        {
            get { return _creationDate; }
            set { _creationDate = value; }
        }

        public Dictionary<string, string> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public int? WorkflowID
        {
            get { return _workflowID; }
            set { _workflowID = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }
    }
}
