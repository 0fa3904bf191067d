/*
 * Connects the signature settings collection to the list view and edit controls on the
 * configuration form, through the ListHandler base. SignatureListItemHandler wraps each
 * SignatureSettings for the base. It supplies the title and signature column texts and hands the
 * object back to SetEditValues and Remove. Selecting an item fills the title box and checks the
 * matching signature radio, while ItemChanged keeps the free-text box and the example preview in
 * step.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI {

	internal class SignatureListHandler : ListHandler
	{
		private ConfigForm m_frm;
		private SignatureSettingsCollection m_coll;

		internal SignatureListHandler(ConfigForm frm, SignatureSettingsCollection coll) {
			m_frm = frm;
			m_coll = coll;
		}

		protected override ListItemHandler CreateListItemHandler(object o) {
			return new SignatureListItemHandler((SignatureSettings)o, this);
		}

		protected override ListView ListView {
			get { return m_frm.signaturesList; }
		}

		protected override void Remove(object o) {
			m_coll.Remove( ((SignatureSettings)o) );
		}

		protected override Button RemoveButton {
			get { return m_frm.signatureRemoveButton; }
		}

		/// <summary>
		/// Each preset radio holds its signature text in Tag, and the comparison ignores case, so
		/// "Default" and "default" both select the same preset. With no match, the stored value
		/// goes into the free-text box and the other radio is checked.
		/// </summary>
		protected override void SetEditValues(object settings) {
			SignatureSettings ss = (SignatureSettings)settings;
			m_frm.signatureTitleTextbox.Text = ss.Title;
			RadioButton[] rdos = new RadioButton[3] {m_frm.titleDefaultSignature, m_frm.titleEpisodeSignatureRadio, m_frm.titleRecordDateSignature};
			bool found = false;
			foreach(RadioButton rdo in rdos) {
				if (String.Compare((string)rdo.Tag, ss.Signature, true) == 0) {
					rdo.Checked = true;
					found = true;
					break;
				}
			}
			if (!found) {
				m_frm.otherSignatureRadio.Checked = true;
				m_frm.otherSignatureTextbox.Text = ss.Signature;
			}
		}

		protected override System.Collections.ICollection ItemCollection {
			get { return m_coll; }
		}

		protected override System.Windows.Forms.Control[] GetControls() {
			return new Control[7]{m_frm.signatureTitleTextbox, m_frm.titleDefaultSignature, m_frm.titleEpisodeSignatureRadio, m_frm.titleRecordDateSignature, m_frm.otherSignatureTextbox, m_frm.otherSignatureRadio, m_frm.signatureExampleTextbox};
		}
		protected override void ItemChanged() {
			base.ItemChanged ();
			// Runs after the base update, so the free-text box is enabled only while its radio is
			// both checked and enabled itself.
			m_frm.otherSignatureTextbox.Enabled = m_frm.otherSignatureRadio.Checked && m_frm.otherSignatureRadio.Enabled;
			m_frm.UpdateSignatureExample();
		}
	}

	internal class SignatureListItemHandler : ListItemHandler 
	{
		private SignatureSettings m_settings;
		private SignatureListHandler m_handler;

		internal SignatureListItemHandler(SignatureSettings s, SignatureListHandler h) {
			m_settings = s;
			m_handler = h;
		}

		internal override string[] GetStrings() {
			return new string[2] {
									 m_settings.Title, m_settings.Signature
								 };
		}

		internal override object Settings { get { return m_settings; } }
	}
}
