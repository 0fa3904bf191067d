/*
 * Represents one notification request, stored as a Notification element in the queue's XML
 * document: the show, episode and channel to watch for, and the address to mail when a matching
 * item passes through the queue. Load copies the element's children into fields. The setters mark
 * the item dirty only when a value changes, and Save hands the fields to the element and asks the
 * owning NotificationQueue to write the whole file. Init must come before Save, because Save calls
 * back into the queue. Fits decides whether a queued item matches, and Notify builds the mail from
 * a template file and sends it through SmtpMail.
 */
using System;
using System.Xml;
using static EtiVo.Service.Utils;
using EtiVo.Service.Addin;
using System.IO;
using System.Globalization;
using System.Web.Mail;
using System.Web;

namespace EtiVo.Service
{
	/// <summary>
	/// A notification item contains the information of what show should we monitor
	/// and where and how we should notify them when this show comes in the queue.
	/// </summary>
	internal class NotificationItem
	{
		/// <summary>
		/// The Notification element this item was loaded from or created in. Save throws while it
		/// is null, and the queue's Remove takes it out of the document.
		/// </summary>
		private XmlElement m_element;
		private Logger Logger { get { return m_logger; } }

		#region Members
		private string m_id = string.Empty;
		private string m_showName = string.Empty;
		private string m_episode = string.Empty;
		private string m_channel = string.Empty;
		private string m_email = string.Empty;
		/// <summary>
		/// Set by every setter whose value really changes and by New. Save does nothing while it is
		/// false and clears it after writing.
		/// </summary>
		private bool m_dirty = false;
		private bool m_active = false;
		private NotificationOptions m_notification = NotificationOptions.Once;

		private NotificationQueue m_notificationQueue = null;

		private Logger m_logger = new Logger(LogMod.Notifications);

		#endregion
		#region Construction
		internal NotificationItem()
		{
		}

		/// <summary>
		/// Save calls NotificationQueue.Save through this reference, so this must be set first.
		/// </summary>
		internal void Init(NotificationQueue queue)
		{
			m_notificationQueue = queue;
		}

		private NotificationQueue NotificationQueue
		{
			get
			{
				return m_notificationQueue;
			}
		}
			#endregion
		#region Accessors
		internal string ShowName
		{
			get
			{
				return m_showName;
			}
			set
			{
				if (value != m_showName)
				{
					m_showName = value;
					SetDirty();
				}
			}
		}
		internal string Episode
		{
			get
			{
				return m_episode;
			}
			set
			{
				if (value != m_episode)
				{
					m_episode = value;
					SetDirty();
				}
			}
		}
		internal string Channel
		{
			get
			{
				return m_channel;
			}
			set
			{
				if (value != m_channel)
				{
					m_channel = value;
					SetDirty();
				}
			}
		}
		internal string Email
		{
			get
			{
				return m_email;
			}
			set
			{
				if (value != m_email)
				{
					m_email = value;
					SetDirty();
				}
			}
		}
		internal NotificationOptions NotificationOptions
		{
			get
			{
				return m_notification;
			}
			set
			{
				if (value != m_notification)
				{
					m_notification = value;
					SetDirty();
				}
			}
		}
		internal bool Active
		{
			get
			{
				return m_active;
			}
			set
			{
				if (value != m_active)
				{
					m_active = value;
					SetDirty();
				}
			}
		}
		internal string Id { get { return m_id; } }
		#endregion
		#region Loading/Saving
		internal void SetDirty()
		{
			m_dirty = true;
		}

		/// <summary>
		/// Fields are assigned directly rather than through the setters, so a freshly loaded item
		/// is not dirty.
		/// </summary>
		internal void Load(XmlElement el)
		{
			m_element = el;
			m_id = Xml.ReadElement(el, "Id");
			m_showName = Xml.ReadElement(el, "ShowName");
			m_episode = Xml.ReadElement(el, "Episode");
			m_channel = Xml.ReadElement(el, "Channel");
			m_email = Xml.ReadElement(el, "Email");
			// A missing Type child falls back to Once.
			m_notification = (NotificationOptions)Xml.ReadElement(el, "Type", NotificationOptions.Once.ToString(), typeof(NotificationOptions));
			// Active is true only when the stored text equals bool.TrueString exactly; a missing
			// child reads as "false".
			string s = Xml.ReadElement(el, "Active", "false");
			m_active = (s == bool.TrueString);
		}

		/// <summary>
		/// Gives the item a fresh GUID id and forces a Save, so the new element gets its children
		/// and the file is written at once.
		/// </summary>
		internal void New(XmlElement el)
		{
			m_id = Guid.NewGuid().ToString();
			m_element = el;
			SetDirty();
			Save();
		}

		internal void Save()
		{
			if (!m_dirty)
			{
				return;
			}

			if (m_element == null)
			{
				throw new InvalidOperationException("Notification item hasn't got an element attached to it.");
			}

			Xml.CreateChildIfMissing(m_element, "Id", m_id);
			Xml.CreateChildIfMissing(m_element, "ShowName", m_showName);
			Xml.CreateChildIfMissing(m_element, "Episode", m_episode);
			Xml.CreateChildIfMissing(m_element, "Channel", m_channel);
			Xml.CreateChildIfMissing(m_element, "Email", m_email);
			Xml.CreateChildIfMissing(m_element, "Type", m_notification.ToString());
			Xml.CreateChildIfMissing(m_element, "Active", m_active.ToString());
			this.NotificationQueue.Save();
			m_dirty = false;
		}
		#endregion
		#region Use
		internal bool Fits(QueueItem item)
		{
			if (!Active)
			{
				return false;
			}
			// An empty criterion acts as a wildcard. The title is compared ignoring case, but
			// episode and channel are case-sensitive: ShowName "the simpsons" matches title "The
			// Simpsons", while Episode "pilot" does not match "Pilot".
			bool ss = ((ShowName == string.Empty) || (string.Compare(ShowName, item.ShowInfo.Title, true) == 0));
			bool se = ((Episode == string.Empty) || (string.Compare(Episode, item.ShowInfo.Episode) == 0));
			bool sc = ((Channel == string.Empty) || (string.Compare(Channel, item.ShowInfo.ChannelCallSign) == 0));
			return (ss && se && sc);
		}

		/// <summary>
		/// When the template file is missing, LoadMailText returns an empty body and the method
		/// returns before sending.
		/// </summary>
		internal void Notify(QueueItem item)
		{
			MailMessage msg = new MailMessage();
			msg.To = Email;
			msg.BodyFormat = MailFormat.Text;
			bool isHtml;
			msg.Body = LoadMailText(item, out isHtml);
			msg.BodyFormat = isHtml ? MailFormat.Html : MailFormat.Text;
			msg.From = Config.NotificationFrom;
			msg.Subject = "You have recieved an EtiVo notification.";

			// The SMTP server is changed only when a value is configured; otherwise SmtpMail keeps
			// whatever server it already had.
			if (Config.SendUsing != null)
			{
				System.Web.Mail.SmtpMail.SmtpServer = Config.SendUsing;
			}

			if (msg.Body == string.Empty)
			{
				return;
			}

			try
			{
				System.Web.Mail.SmtpMail.Send(msg);
			}
			catch (Exception e)
			{
				Logger.Log(LogType.Error, "Attempt to send an email message got the following error:{0}", e.ToString());
				// The error is logged and then rethrown, so the caller knows the send failed.
				throw;
			}
		}

		/// <summary>
		/// Reads the Config.ReadyMailFile template from the server directory and replaces %link%,
		/// %showname%, %episodename% and %airdate% with the item's values. The link points at
		/// DisplayShowInfo.aspx, with the URL-encoded item signature as ShowName.
		/// </summary>
		private string LoadMailText(QueueItem item, out bool isHtml)
		{
			isHtml = false;
			string text;
			string filename = Path.Combine(Config.EtiVoServerDirectory, Config.ReadyMailFile);
			if (!File.Exists(filename))
			{
				Logger.Log(LogType.Error, "Could not find Mail file {0}. Aborting notification.", filename);
				return string.Empty;
			}
			using (StreamReader sr = new StreamReader(filename))
			{
				text = sr.ReadToEnd();
			}
			string link = string.Format(CultureInfo.InvariantCulture, "{0}DisplayShowInfo.aspx?ShowName={1}", Config.EtiVoWebUrl, HttpUtility.UrlEncode(item.Signature));
			text = text.Replace("%link%", link);
			text = text.Replace("%showname%", item.ShowInfo.Title);
			text = text.Replace("%episodename%", item.ShowInfo.Episode);
			// The air date is formatted for the current UI culture, not the invariant one.
			text = text.Replace("%airdate%", item.ShowInfo.AirDate.ToString(CultureInfo.CurrentUICulture));
			// Only a ".htm" extension in any letter case counts as HTML; ".html" upper-cases to
			// ".HTML" and stays plain text.
			isHtml = Path.GetExtension(filename).ToUpper() == ".HTM";
			return text;

		}
		#endregion
		internal XmlElement Element
		{
			get
			{
				return m_element;
			}
		}
	}
}
