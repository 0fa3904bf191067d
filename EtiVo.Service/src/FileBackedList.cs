/*
 * Keeps keyed items in memory and mirrors them to an XML file in the server directory. Subclasses
 * supply the file and element names and create the items. Initialize loads the file, and each
 * change calls SetDirty, which schedules one delayed Save on a timer. A hashtable gives lookup by
 * key, while an ArrayList keeps the order used for saving, enumeration and MoveItem. One lock
 * object guards both, and callers can also hold it through CreateAutoLock.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	internal abstract class FileBackedList : IEnumerable {

		/// <summary>
		/// Each item needs Init before New or Load so that its SetDirty can reach the owning list.
		/// </summary>
		internal abstract class FileBackedItem {

			#region Members
			FileBackedList m_list = null;
			#endregion

			internal abstract void Load(XmlElement el);
			internal abstract void Save(XmlElement el, int index);

			internal abstract string Key {
				get;
			}

			internal abstract void New(object o);

			internal FileBackedItem() {
			}

			internal virtual void Init(FileBackedList list) {
			  m_list = list;
			}

			internal FileBackedList ParentList {
			  get {
				return m_list;
			  }
			}

			internal virtual void SetDirty() {
			  m_list.SetDirty();
			}
		}

		#region Abstract methods
		protected abstract string FileName {
		  get;
		}
		protected abstract string TopLevelElementName {
		  get;
		}
		protected abstract string CollectionElementName {
		  get;
		}
		protected abstract string ItemElementName {
		  get;
		}
		protected abstract FileBackedItem CreateItem();
		#endregion

		private object m_lock = new object();
		/// <summary>
		/// m_items and m_itemsArray hold the same items: m_items maps Key to item, and m_itemsArray
		/// fixes their order.
		/// </summary>
		private Hashtable m_items = new Hashtable();
		/// <summary>
		/// Last generated document. SoftSave reuses it while nothing is dirty, and Save writes it
		/// to disk.
		/// </summary>
		private XmlDocument m_lastXml = null;

		private ArrayList m_itemsArray = new ArrayList();

		#region Saving
		private bool m_dirty = false;
		private Timer m_timer = null;
		#endregion

		internal FileBackedList() {
		}

		protected virtual string InternalFileName {
		  get {
			return Path.Combine(Config.EtiVoServerDirectory, FileName);
		  }
		}

		/// <summary>
		/// Used to load custom specific entries from the XML document.
		/// </summary>
		/// <param name="documentElement"></param>
		internal virtual void OnLoad(XmlElement documentElement) {
		}

		internal void MoveItem(FileBackedItem item, int newIndex) {
			lock (m_lock) {
				// An item not in the list gives -1 here, which the index overload rejects with
				// IndexOutOfRangeException.
				int oldIndex = m_itemsArray.IndexOf(item);
				MoveItem(oldIndex, newIndex);
			}
		}

		internal virtual void MoveItem(int oldIndex, int newIndex) {
			lock (m_lock) {
				if (oldIndex < 0 || oldIndex >= m_itemsArray.Count) {
					throw new IndexOutOfRangeException("oldIndex out of range.");
				}
				if (newIndex < 0 || newIndex >= m_itemsArray.Count) {
					throw new IndexOutOfRangeException("newIndex out of range.");
				}
				// Because the item is removed before it is inserted, newIndex is a position in the
				// final order: moving index 0 to 2 in [A,B,C] gives [B,C,A].
				FileBackedItem item = (FileBackedItem)m_itemsArray[oldIndex];
				m_itemsArray.RemoveAt(oldIndex);
				m_itemsArray.Insert(newIndex, item);


				SetDirty();
			}
		}

		internal virtual void Initialize() {

		  XmlDocument doc = new XmlDocument();

		  string fileName = InternalFileName;

		  if (File.Exists(fileName)) {

			try {
			  doc.Load(fileName);

			} catch (XmlException e) {
			  string message = string.Format(CultureInfo.InvariantCulture, "Could not load the Notification file {0}.", fileName);
			  string reasonFix = string.Format(CultureInfo.InvariantCulture, "Make sure file {0} does not contain illegal XML.", fileName);
			  throw new EtiVoException(message, reasonFix, e);
			}
		  } else {
			// With no file there is nothing to load and m_lastXml stays null, so the first
			// SoftSave builds a document even if nothing is dirty.
			return;
		  }

		  XmlElement rootNode = doc.DocumentElement;
		  
		  OnLoad(rootNode);

		  // Handle the actual shows. Should only be one generation here.
		  rootNode = (XmlElement)rootNode.SelectSingleNode(CollectionElementName);

		  XmlNodeList l = rootNode.SelectNodes(ItemElementName);

		  foreach (XmlElement e in l) {

			// Load up the Show and add it to our list.
			FileBackedItem item = CreateItem();
			item.Init(this);
			item.Load(e);

			// On duplicate keys the first one in the file wins; later ones are logged and dropped.
			if (!m_items.ContainsKey(item.Key)) {
			  m_itemsArray.Add(item);
			  m_items.Add(item.Key, item);
			} else {

			  LoggerService.Log(LogType.Warning, LogMod.Default, "Found duplicate item {0} in file {1}. Ignoring.", item.Key, fileName);
			}
		  }

		  m_lastXml = doc;
		}

		internal void SetDirty() {
		  lock (m_lock) {

			if (m_dirty) {
			  return;
			}

			m_dirty = true;

			LoggerService.Log(LogType.Debug, LogMod.Default, "Scheduling save thread for {0}", InternalFileName);

			// One-shot timer: it fires once after Config.SaveSpan, and the -1 ms period turns off
			// repeats. Until SoftSave clears m_dirty, further calls return early above, so a burst
			// of edits is written in one save.
			m_timer = new Timer(new TimerCallback(SaveJob), null, Config.SaveSpan, TimeSpan.FromMilliseconds(-1));
		  }
		}

		private void SaveJob(object o) {

		  LoggerService.Log(LogType.Debug, LogMod.Default, "Save thread for {0} spawned. Saving.", InternalFileName);

		  Save();
		}

		protected virtual void OnSave(XmlElement doc) {
		}

		/// <summary>
		/// Generates our Xml document, but does not save it.
		/// </summary>
		protected void SoftSave() {

		  lock (m_lock) {

			if (!m_dirty && m_lastXml != null) {
			  return;
			}

			XmlDocument doc = new XmlDocument();

			// Create our root element.
			XmlElement el = (XmlElement)doc.AppendChild(doc.CreateElement(TopLevelElementName));
			this.OnSave(el);

			// Create our shows node.
			el = (XmlElement)el.AppendChild(doc.CreateElement(this.CollectionElementName));

			// Write each show.
			int index = 0;
			foreach (FileBackedItem item in m_itemsArray) {
			  XmlElement showEl = (XmlElement)el.AppendChild(doc.CreateElement(ItemElementName));
			  item.Save(showEl, index);

			  index++;
			}

			// Clearing the flag here means the next SetDirty schedules a new timer, even when this
			// ran only for the Xml or ListXml getters.
			m_dirty = false;
			m_lastXml = doc;
		  }
		}

		/// <summary>
		/// Forces the file to be saved.
		/// </summary>
		internal void Save() {
		  lock (m_lock) {

			SoftSave();
			m_lastXml.Save(InternalFileName);
			m_timer = null;
		  }
		}

		protected virtual FileBackedItem InternalNew(object o) {

		  // The item is built and keyed outside the lock. Only the duplicate check and the
		  // insertion are locked, so those two happen together.
		  FileBackedItem item = CreateItem();
		  item.Init(this);
		  item.New(o);

		  lock (m_lock) {
			if (m_items.Contains(item.Key)) {
			  // This is bad. This should never happen, because it means we have duplicate video files for new videos we download.
			  throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "When creating an item in list {0}, a duplicate key {1} existed.", TopLevelElementName, item.Key));
			}

			m_items.Add(item.Key, item);
			m_itemsArray.Add(item);

			SetDirty();
		  }

		  return item;
		}

		internal virtual bool Contains(object key) {
		  lock (m_lock) {
			return m_items.ContainsKey(key);
		  }
		}


		internal virtual void RemoveItem(object key) {
		  lock (m_lock) {
			// A missing key yields null from the Hashtable, so removing an unknown key does
			// nothing.
			FileBackedItem item = (FileBackedItem)m_items[key];
			if (item != null) {
			  m_items.Remove(key);
			  m_itemsArray.Remove(item);
			  this.SetDirty();
			}
		  }
		}

		internal virtual string Xml {
		  get {
			SoftSave();
			return m_lastXml.OuterXml;
		  }
		}

		internal virtual string ListXml {
		  get {
			SoftSave();
			return m_lastXml.DocumentElement.SelectSingleNode(CollectionElementName).OuterXml;
		  }
		}

		protected virtual FileBackedItem InternalGetItem(object key) {

		  lock (m_lock) {
			return (FileBackedItem)m_items[key];
		  }
		}

		internal AutoLock CreateAutoLock() {
		  // Shares m_lock, so a caller holding it can enumerate or make several changes without
		  // the locked list methods interleaving. The monitor is reentrant, so list methods still
		  // work on the holding thread.
		  return new AutoLock(m_lock);
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator() {
		  return m_itemsArray.GetEnumerator();
		}

		#endregion
	}
}
