using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Text;

namespace Nornenia.Config
{
    /// <summary>
    /// Class to encapsulate a collection of configuration elements.
    /// </summary>
    /// <remarks>
    /// Instead of deriving directly from this class, you should use the generic
    /// class <see cref="ConfigurationElementCollection{T}"/> if you want to
    /// build a configuration file support for a series of some other type, because
    /// it is stronly-typed validating the type of the elements.
    /// </remarks>
    /// <typeparam name="T">The type of element that is to be included in the collection.</typeparam>
    [ConfigurationCollection(typeof(ConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
    public class ConfigurationElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : ConfigurationElementForCollection, new()
    {
        /// <summary>
        /// Parameterless, so the configuration system can construct the collection.
        /// </summary>
        public ConfigurationElementCollection() { }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="collection">A collection of elements to initialize this collection with.</param>
        public ConfigurationElementCollection(IEnumerable<T> collection)
        {
            // BaseAdd with throwIfExists false replaces an element with the same key instead of
            // throwing. AddRange behaves the same way.
            foreach (T element in collection)
                this.BaseAdd(element, false);
        }

        /// <summary>
        /// Override of the ToString method that produces a comma-delimited list of
        /// all elements in the collection.
        /// </summary>
        public override string ToString()
        {
            // The builder is created lazily, so an empty collection gives "" and no leading comma
            // appears, e.g. "a: 1,b: 2".
            StringBuilder builder = null;

            foreach (T element in this)
            {
                if (builder == null)
                    builder = new StringBuilder();
                else
                    builder.Append(',');

                builder.Append(element == null ? "(null)" : element.ToString());
            }

            if (builder == null)
                return string.Empty;

            return builder.ToString();
        }

        /// <summary>
        /// Adds a set of elements to the collection.
        /// </summary>
        /// <param name="collection">An enumeration of elements to add.</param>
        public void AddRange(IEnumerable<T> collection)
        {
            foreach (T element in collection)
                this.BaseAdd(element, false);
        }

        /// <summary>
        /// Override for the CreateNewElement method, to create a new element of type T.
        /// </summary>
        /// <returns>A new element.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the configuration system for each add element read from the file.
            return new T();
        }

        /// <summary>
        /// Override for the GetElementKey method, to return the element's key (from its own
        /// built-in GetElementKey method).
        /// </summary>
        /// <param name="element">The element to retrieve the key from.</param>
        /// <returns>The key to use for this element.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Duplicate detection and key lookup depend on this value, so each element's key must
            // be unique within the collection.
            return ((T)element).GetElementKey();
        }

        /// <summary>
        /// Access to elements in the collection by numeric index.
        /// </summary>
        /// <param name="idx">The index of the element to access.</param>
        /// <returns>An element from the collection, if one exists.</returns>
        public T this[int idx]
        {
            get
            {
                return (T)BaseGet(idx);
            }
            set
            {
                if (BaseGet(idx) != null)
                    BaseRemoveAt(idx);
                BaseAdd(idx, value);
            }
        }

        /// <summary>
        /// Access to elements in the collection by key.
        /// </summary>
        /// <param name="key">The key of the element to access.</param>
        /// <returns>An element from the collection, if one exists.</returns>
        public T this[object key]
        {
            get
            {
                // BaseGet returns null when no element has the key.
                return (T)BaseGet(key);
            }
        }

        /// <summary>
        /// Add an element to the collection.
        /// </summary>
        /// <param name="obj">The element to add.</param>
        public void Add(T obj)
        {
            // Unlike AddRange, this throws on a duplicate key, because AddRemoveClearMap
            // collections reject duplicates.
            BaseAdd(obj);
        }

        /// <summary>
        /// Remove the element with the specified key from the collection. 
        /// </summary>
        /// <param name="key">The key of the element to remove.</param>
        public bool Remove(object key)
        {
            int idx = IndexOfKey(key);
            if (idx >= 0)
            {
                BaseRemoveAt(idx);
                return true;
            }
            else
                return false;
        }

        private int IndexOfKey(object key)
        {
            // IComparable keys such as strings match when CompareTo returns 0. For strings this
            // comparison is culture-sensitive, not ordinal.
            IComparable comparableKey = key as IComparable;
            if (key == null || comparableKey == null)
            {
                for (int i = 0; i < Count; i++)
                {
                    // Keys that are null or not IComparable are matched by reference only.
                    if (this[i].GetElementKey() == key) return i;
                }

                return -1;
            }

            for (int i = 0; i < Count; i++)
            {
                if (comparableKey.CompareTo(this[i].GetElementKey()) == 0) return i;
            }

            return -1;
        }

        /// <summary>
        /// Attempts to find an element in the collection with a given key.
        /// </summary>
        /// <param name="key">The key of a (possible) element in the collection.</param>
        /// <param name="value">The element or null, if not found.</param>
        /// <returns>True if the element was found, otherwise false.</returns>
        public bool TryGetValue(object key, out T value)
        {
            int idx = IndexOfKey(key);
            if (idx >= 0)
            {
                value = this[idx];
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Get an iterator for elements in the collection.
        /// </summary>
        public new IEnumerator<T> GetEnumerator()
        {
            // Index-based. Because it is declared with new, foreach uses it only when the static
            // type is this generic class.
            for (var i = 0; i < this.Count; i++)
                yield return this[i];
        }
    }
}
