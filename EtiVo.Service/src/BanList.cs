/*
 * File-backed list of ban signatures kept in BanList.xml. Each entry is keyed by the signature
 * text itself and records the delete method that created it.
 */
using System;
using System.Xml;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	class BanList : FileBackedList {

		internal BanList() {
		}

		protected override string CollectionElementName {
			get {
				return "Signatures";
			}
		}

		protected override FileBackedItem CreateItem() {
			return new BanListItem();
		}

		protected override string FileName {
			get {
				return "BanList.xml";
			}
		}

		protected override string ItemElementName {
			get {
				return "Signature";
			}
		}

		protected override string TopLevelElementName {
			get {
				return "BanListSettings";
			}
		}

		internal BanListItem this[string key] {
			get {
				return (BanListItem)InternalGetItem(key);
			}
		}

		internal BanListItem AddItem(QueueItem item, DeleteMethod method) {

			BanListItem banItem = null;

			// Permanent bans key on the item's Signature and Specific bans on its FullSignature.
			// Any other method adds nothing and returns null. A signature already in the list
			// makes InternalNew throw.
			if (method == DeleteMethod.Permanent) {
				banItem = (BanListItem)this.InternalNew(item.Signature);
			} else if (method == DeleteMethod.Specific) {
				banItem = (BanListItem)this.InternalNew(item.FullSignature);
			}

			if (banItem != null) {
				// The setter does not call SetDirty, but InternalNew has already marked the list
				// dirty, so the pending save writes this value.
				banItem.DeleteMethod = method;
			}

			return banItem;
		}

	}

	class BanListItem : FileBackedList.FileBackedItem {

		private string m_id = string.Empty;
		private DeleteMethod m_deleteMethod = DeleteMethod.None;

		internal BanListItem() {
		}

		internal override void New(object o) {
			// The key passed in by AddItem becomes the Id. Init has already run, so SetDirty
			// reaches the parent list.
			m_id = (string)o;
			SetDirty();
		}

		internal override string Key {
			get {
				return m_id;
			}
		}

		internal DeleteMethod DeleteMethod {
			get {
				return m_deleteMethod;
			}
			set {
				m_deleteMethod = value;
			}
		}

		internal override void Load(XmlElement el) {

			m_id = el.GetAttribute("Id");

			try {
				string s = el.GetAttribute("DeleteMethod");
				// Parsed case-insensitively, matching the enum names that Save writes.
				m_deleteMethod = (DeleteMethod)Enum.Parse(typeof(DeleteMethod), s, true);
			} catch (FormatException) {
			}
		}

		internal override void Save(XmlElement el, int index) {

			el.SetAttribute("Id", m_id);
			el.SetAttribute("DeleteMethod", m_deleteMethod.ToString());
		}
	}
}
