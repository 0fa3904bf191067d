/*
 * An auto-TiVo filter entry kept in a file-backed list. It pairs a show filter with an active flag
 * and an encoder setting, stores them as XML attributes plus a Filter child, and sorts a queued
 * show into accept, reject or unknown for AutoTiVoList to combine.
 */
using System;
using System.Xml;
using System.Globalization;

namespace EtiVo.Service {

	internal class AutoTiVoItem : FileBackedList.FileBackedItem {

		private string m_id = string.Empty;
		private ShowFilter m_showFilter = new ShowFilter();
		private bool m_active = false;
		private EncoderSetting m_wmeFileToUse = null;

		internal AutoTiVoItem() {
		}

		internal override string Key {
			get {
			  return m_id;
			}
		}

		internal ShowFilter ShowFilter {
		  get {
			return m_showFilter;
		  }
		}

		internal override void New(object o) {
		  // Fresh entries get a new GUID as their key; loaded entries take it from the Id
		  // attribute.
		  m_id = Guid.NewGuid().ToString();
		}

		internal override void Load(XmlElement el) {

		  m_id = el.GetAttribute("Id");

		  string fileName = el.GetAttribute("Wme");
		  m_wmeFileToUse = Config.EncoderSettingCollection[fileName];

		  XmlElement filtersEl = (XmlElement)el.SelectSingleNode("Filter");
		  if (filtersEl != null) {
			m_showFilter.Load(filtersEl);
		  }

		  // Fields are set directly here, not through the properties, so loading does not mark the
		  // list dirty. Save writes bool.ToString(), so "True" reads back exactly.
		  this.m_active = (el.GetAttribute("Active") == bool.TrueString);
		}

		internal override void Save(XmlElement el, int index) {
		  el.SetAttribute("Id", m_id);
		  el.SetAttribute("Index", index.ToString(CultureInfo.InvariantCulture));
		  el.SetAttribute("Active", m_active.ToString());
		  el.SetAttribute("Wme", this.WmeFileToUse.FileName);

		  XmlElement filters = (XmlElement)el.AppendChild(el.OwnerDocument.CreateElement("Filter"));
		  this.ShowFilter.Save(filters);
		}

		internal bool Active {
		  get {
			return m_active;
		  }
		  set {
			if (m_active == value) {
			  return;
			}
			m_active = value;
			SetDirty();
		  }
		}

		internal EncoderSetting WmeFileToUse {
		  get {

			// With no setting chosen, the first configured encoder setting is used, and Save then
			// stores that setting's file name.
			if (m_wmeFileToUse == null) {
			  return Config.EncoderSettingCollection[0];
			}

			return m_wmeFileToUse;
		  }

		  set {
			if (m_wmeFileToUse == value) {
			  return;
			}
			m_wmeFileToUse = value;
			SetDirty();
		  }
		}

		/// <summary>
		/// Verifies if the queue is valid in this filter.
		/// </summary>
		internal Fit Fits(QueueItem queueItem) {

		  // Check if the filter is active and whether the show fits in the filter.
		  if (!m_active) {
			return Fit.Unknown;
		  }

		  // A show the filter does not match gives Unknown, so later entries can decide. A match
		  // returns Accept or Reject according to FilterIn.
		  if (!ShowFilter.Fits(queueItem)) {
			return Fit.Unknown;
		  }

		  if (ShowFilter.FilterIn) {
			return Fit.Accept;
		  }

		  return Fit.Reject;
		}
	}
}
