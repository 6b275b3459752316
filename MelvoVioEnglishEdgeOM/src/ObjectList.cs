/*
 * A collection base that wraps an ArrayList and exposes count, enumeration, copying and removal.
 * The constructor stores the given list by reference without copying it, so changes the caller
 * makes later show here. Subclasses add typed indexers and typed Add and Remove methods over the
 * protected field.
 */
namespace MelvoVio.EnglishEdge.OM {
	using System;
	using System.Xml.Serialization;
	using System.Collections;

	public class ObjectList : ICollection {
		protected ArrayList objects;

		[XmlIgnore]
		public int Count {
			get {
				return objects.Count;
			}
		}

		[XmlIgnore]
		public bool IsSynchronized {
			get {
				return objects.IsSynchronized;
			}
		}

		[XmlIgnore]
		public Object SyncRoot {
			get {
				return objects.SyncRoot;
			}
		}

		protected Object this[int index] {
			get {
				return objects[index];
			}
			set {
				objects[index] = value;
			}
		}

		public ObjectList()
			: this(new ArrayList()) {
		}

		public ObjectList(ArrayList objects) {
			this.objects = objects;
		}

		/// <summary>
		/// Add and Remove are protected and untyped so subclasses can offer typed versions, while
		/// Insert and RemoveAt stay public.
		/// </summary>
		protected void Add(Object obj) {
			this.objects.Add(obj);
		}

		protected void Remove(Object obj) {
			this.objects.Remove(obj);
		}

		public void RemoveAt(int index) {
			this.objects.RemoveAt(index);
		}

		public void Insert(int index, Object obj) {
			this.objects.Insert(index, obj);
		}

		public void Clear() {
			this.objects.Clear();
		}

		/// <summary>
		/// Matching uses Equals, so Card and Question, which do not override it, match only the
		/// same instance.
		/// </summary>
		public bool Contains(Object obj) {
			foreach(Object o in this.objects) {
				if(o.Equals(obj)) {
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator() {
			return objects.GetEnumerator();
		}

		public void CopyTo(Array array, int index) {
			this.objects.CopyTo(array, index);
		}
	}
}
