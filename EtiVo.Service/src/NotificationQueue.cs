/*
 * Keeps the list of notification requests, loaded from and saved to Notifications.xml in the
 * server directory, and acts as a queue that items pass through. When an item runs, every request
 * that fits it sends its mail, Once requests are removed, and the item is dequeued. m_lock guards
 * the list and the document. RunQueuedItem calls Remove while already holding the lock, which
 * works because C# lock is reentrant on the same thread.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using static EtiVo.Service.Utils;
using System.Globalization;

namespace EtiVo.Service
{
	/// <summary>
	/// Queue to be used while monitoring the availability of a queued show.
	/// </summary>
	internal class NotificationQueue : Queue
	{
		private object m_lock = new object();
		private XmlDocument m_document;
		private XmlElement m_notificationsElement;
		private ArrayList m_notificationList = new ArrayList();

		internal NotificationQueue()
			: base(QueueManager.QueueID.Notification.ToString())
		{
			m_document = new XmlDocument();
			// With no resolver, loading the file does not fetch external resources such as DTDs.
			m_document.XmlResolver = null;
		}

		private string FileName { get { return Path.Combine(Config.EtiVoServerDirectory, "Notifications.xml"); } }
		
		internal override void Init(QueueManager manager)
		{
			base.Init (manager);
			Initialize();
		}
		
		/// <summary>
		/// Meant to run once, from Init: the list is not cleared first, so a second call would add
		/// every request again.
		/// </summary>
		internal void Initialize()
		{
			// Load the Notifications.xml file.
			if (File.Exists(FileName))
			{
				try
				{
					m_document.Load(FileName);
				}
				catch (XmlException e)
				{
					string s = string.Format(CultureInfo.InvariantCulture, "Could not load the Notification file {0}. Please make sure it does not contain invalid Xml.", FileName);
					throw new InvalidOperationException(s, e);
				}
			}
			else
			{
				// With no file, an empty root is built in memory; nothing is written to disk until
				// some Save runs.
				m_document.AppendChild(m_document.CreateElement("NotificationSettings"));
			}

			// Guarantees the Notifications container exists, so CreateNewNotification always has a
			// parent to append to.
			m_notificationsElement = Xml.CreateChildIfMissing(DocumentElement, "Notifications");
			XmlNodeList list = NotificationsElement.SelectNodes("Notification");
			foreach (XmlElement el in list)
			{
				NotificationItem item = new NotificationItem();
				item.Init(this);
				item.Load(el);
				m_notificationList.Add(item);
			}
		}

		internal void Save()
		{
			lock (m_lock)
			{
				m_document.Save(FileName);
			}
		}

		private XmlElement DocumentElement { get { return m_document.DocumentElement; } }
		private XmlElement NotificationsElement { get { return m_notificationsElement; } }

		protected override bool ItemOwner
		{
			get { return false; }
		}

		protected override void RunQueuedItem(QueueItem item)
		{
			base.RunQueuedItem (item);

			ArrayList array;
			lock (m_lock)
			{
				// The loop walks a copy because Remove changes m_notificationList while the loop
				// is still running.
				array = new ArrayList(m_notificationList);
				foreach (NotificationItem trigger in array)
				{
					// Notify all the clients who want to be notified.
					if (trigger.Fits(item))
					{
						// A failed send (Notify logged it) leaves the request in place and goes on
						// with the others.
						try
						{
							trigger.Notify(item);
						}
						catch (Exception)
						{
							continue;
						}
						// Any other option keeps the request for later items.
						if (trigger.NotificationOptions == NotificationOptions.Once)
						{
							// We are done with it.
							Remove(trigger);
						}
					}
				}
			}
			// The item leaves this queue only after all requests have been checked.
			Dequeue(item);
		}

		/// <summary>
		/// The file is saved even when the item was not in the list.
		/// </summary>
		internal void Remove(NotificationItem item)
		{
			lock (m_lock)
			{
				int index = m_notificationList.IndexOf(item);
				if (index != -1)
				{
					m_notificationList.RemoveAt(index);
					NotificationsElement.RemoveChild(item.Element);
				}

				Save();
			}
		}

		internal NotificationItem CreateNewNotification()
		{
			lock (m_lock)
			{
				NotificationItem item = new NotificationItem();
				item.Init(this);
				// The element is appended before New, so the Save inside New writes a file that
				// already contains it.
				XmlElement el = m_document.CreateElement("Notification");
				NotificationsElement.AppendChild(el);
				item.New(el);
				m_notificationList.Add(item);
				return item;
			}
		}

		/// <summary>
		/// Linear search by id; returns null when no request has that id.
		/// </summary>
		internal NotificationItem FindNotification(string id)
		{
			lock (m_lock)
			{
				foreach (NotificationItem item in m_notificationList)
				{
					if (item.Id == id)
					{
						return item;
					}
				}
				return null;
			}
		}

		internal string GetNotificationXmlList()
		{
			lock (m_lock)
			{
				// Returns the raw Notifications element, with every request as a child.
				return NotificationsElement.OuterXml;
			}
		}
	}
}
