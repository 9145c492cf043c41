/*
 * Stores a list of strings as a configuration element collection and exposes it through
 * IList<string>. Each element is keyed by its value, and add/remove/clear map semantics let
 * configuration files use add, remove and clear entries. List operations map onto the base class's
 * Base* methods by index. Enumeration walks the live collection by index rather than a snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Nornenia.Config {
	[ConfigurationCollection(typeof(StringElementCollection.StringElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
	public class StringElementCollection : ConfigurationElementCollection, IList<string> {
		public StringElementCollection() { }

		/// <summary>
		/// Called by the configuration system for each entry it reads; the empty value is then
		/// replaced by the value attribute.
		/// </summary>
		protected override ConfigurationElement CreateNewElement() {
			return new StringElement(string.Empty);
		}

		/// <summary>
		/// The value string itself is the key, so add, remove and clear entries match elements by
		/// value.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) {
			return ((StringElement)element).Value;
		}

		private int IndexOf(StringElement item) {
			return base.BaseIndexOf(item);
		}

		/// <summary>
		/// Hides the base indexer; its setter inserts at the index through BaseAdd rather than
		/// replacing the element.
		/// </summary>
		new private StringElement this[int index] {
			get { return (StringElement)base.BaseGet(index); }
			set { base.BaseAdd(index, value); }
		}

		private void Add(StringElement item) {
			base.BaseAdd(item);
		}

		/// <summary>
		/// Removes only the first element whose value matches by ordinal string equality, and
		/// reports whether one was found.
		/// </summary>
		public bool RemoveByValue(string value) {
			for(int i = 0; i < base.Count; i++) {
				if(this[i].Value == value) {
					base.BaseRemoveAt(i);
					return true;
				}
			}
			return false;
		}

		private IEnumerator<StringElement> GetEnumerator() {
			return new StringElementEnumerator(this);
		}

		#region IList<string> Members

		/// <summary>
		/// Linear scan by ordinal equality; returns -1 when no element matches.
		/// </summary>
		public int IndexOf(string item) {
			for(int i = 0; i < this.Count; i++) {
				if(this[i].Value == item)
					return i;
			}
			return -1;
		}

		public void Insert(int index, string item) {
			base.BaseAdd(index, new StringElement(item));
		}

		public void RemoveAt(int index) {
			base.BaseRemoveAt(index);
		}

		/// <summary>
		/// Setting through IList changes the Value of the existing element at that index, and with
		/// it that element's key.
		/// </summary>
		string IList<string>.this[int index] {
			get { return this[index].Value; }
			set { this[index].Value = value; }
		}

		#endregion

		#region ICollection<string> Members

		public void Add(string item) {
			this.Add(new StringElement(item));
		}

		public void Clear() {
			base.BaseClear();
		}

		public bool Contains(string item) {
			return this.IndexOf(item) >= 0; ;
		}

		/// <summary>
		/// Copies Count values starting at arrayIndex; three values with arrayIndex 2 fill array[2]
		/// to array[4].
		/// </summary>
		public void CopyTo(string[] array, int arrayIndex) {
			for(int i = 0; i < this.Count; i++)
				array[i + arrayIndex] = this[i].Value;
		}

		public int Count {
			get { return base.Count; }
		}

		public bool IsReadOnly {
			get { return base.IsReadOnly(); }
		}

		public bool Remove(string item) {
			return RemoveByValue(item);
		}


		#endregion

		#region IEnumerable<string> Members

		public IList<string> AsList() {
			return this;
		}

		/// <summary>
		/// ToList enumerates through IEnumerable&lt;string&gt;, giving a detached copy of the
		/// current values.
		/// </summary>
		public List<string> Copy() {
			return this.ToList();
		}

		IEnumerator<string> IEnumerable<string>.GetEnumerator() {
			return new StringElementEnumerator(this);
		}

		#endregion


		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return new StringElementEnumerator(this);
		}

		#endregion

		private class StringElement : ConfigurationElement {
			public StringElement(string s) {
				this.Value = s;
			}

			public StringElement() {
				this.Value = null;
			}

			public override String ToString() {
				return Value ?? string.Empty;
			}

			[ConfigurationProperty("value", IsKey = true, IsRequired = true)]
			public String Value {
				get {
					return (String)this["value"];
				}
				set {
					this["value"] = value;
				}
			}
		}

		/// <summary>
		/// Reads the collection by index on each access, so additions or removals during
		/// enumeration shift what is returned; Count is checked again on each MoveNext.
		/// </summary>
		internal class StringElementEnumerator : IEnumerator<string>, IEnumerator<StringElement> {
			private StringElementCollection _collection;
			private int _curElement;

			public StringElementEnumerator(StringElementCollection collection) {
				_collection = collection;
				_curElement = -1;
			}

			#region IEnumerator<string> Members

			public string Current {
				get {
					return _collection[_curElement].Value;
				}
			}

			public void Dispose() {
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current {
				get {
					return _collection[_curElement].Value;
				}
			}

			/// <summary>
			/// The index starts at -1, so the first MoveNext moves to 0; on an empty collection it
			/// returns false at once.
			/// </summary>
			public bool MoveNext() {
				if(_curElement + 1 < _collection.Count) {
					_curElement++;
					return true;
				}
				else
					return false;
			}

			public void Reset() {
				_curElement = -1;
			}

			#endregion

			#region IEnumerator<StringElement> Members

			StringElement IEnumerator<StringElement>.Current {
				get {
					return _collection[_curElement];
				}
			}

			#endregion
		}
	}
}
