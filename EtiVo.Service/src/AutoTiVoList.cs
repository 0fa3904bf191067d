/*
 * Ordered list of auto-TiVo filter entries kept in AutoTiVoSettings.xml through FileBackedList,
 * plus a list-wide AllByDefault flag stored as a root attribute. Fits walks the entries in order
 * to decide whether a queued show is taken automatically.
 */
using System.Xml;
using System.ServiceProcess;
using System.Security.AccessControl;

namespace EtiVo.Service {
	internal class AutoTiVoList : FileBackedList {

		private bool m_allByDefault = false;
		private QueueManager m_queueManager = null;

		internal AutoTiVoList(QueueManager manager) {
		  m_queueManager = manager;
		  // The configuration default applies unless the loaded file carries an AllByDefault
		  // attribute.
		  m_allByDefault = Config.AutoTiVoAllByDefault;
		}

		protected override string CollectionElementName {
		  get {
			return "AutoTiVoEntryCollection";
		  }
		}

		protected override string FileName {
		  get {
			return "AutoTiVoSettings.xml";
		  }
		}

		protected override string ItemElementName {
		  get {
			return "AutoTiVoEntry";
		  }
		}

		protected override string TopLevelElementName {
		  get {
			return "AutoTiVoSettings";
		  }
		}

		protected override FileBackedItem CreateItem() {
		  return new AutoTiVoItem();
		}

		internal AutoTiVoItem this[string key] {
		  get {
			return (AutoTiVoItem)InternalGetItem(key);
		  }
		}

		/// <summary>
		/// Whether shows that do not fit into any filter should be autoTiVo'd by default.
		/// </summary>
		internal bool AllByDefault {
		  get {
			return m_allByDefault;
		  }

		  set {
			if (value == m_allByDefault) {
			  return;
			}
			m_allByDefault = value;
			SetDirty();
		  }
		}

		internal override void OnLoad(XmlElement documentElement) {
		  base.OnLoad(documentElement);

		  // Check the extra attributes.
		  if (documentElement.HasAttribute("AllByDefault")) {
			this.m_allByDefault = (documentElement.GetAttribute("AllByDefault") == bool.TrueString);
		  }
		}

		protected override void OnSave(XmlElement doc) {
		  base.OnSave(doc);

		  doc.SetAttribute("AllByDefault", m_allByDefault.ToString());
		}

		internal AutoTiVoItem AddItem() {
		  return (AutoTiVoItem)InternalNew(null);
		}

		internal bool Fits(QueueItem queueItem, out AutoTiVoItem autoTiVoItem) {

		  // Entries are checked in list order, which MoveItem can change: the first Accept or
		  // Reject wins and Unknown moves on. For example, [inactive, matching reject filter,
		  // matching accept filter] returns false at the second entry.
		  foreach (AutoTiVoItem item in this) {
			// Found a show that accepted this show, add it.
			Fit result = item.Fits(queueItem);

			if (result == Fit.Reject) {
			  autoTiVoItem = null;
			  return false;
			} else if (result == Fit.Accept) {
			  autoTiVoItem = item;
			  return true;
			}
		  }

		  // No entry decided, so the list-wide default answers and no entry is reported.
		  autoTiVoItem = null;
		  return AllByDefault;
		}
	}
}
