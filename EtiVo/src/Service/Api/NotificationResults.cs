using System;
using System.Collections;
using System.Xml;

using EtiVo.Lib;

namespace EtiVo.Service.Api
{
	/// <summary>
	/// One notification of the LN reply: the filter it matches, where it mails to and whether it
	/// stays after it has fired.
	/// </summary>
	public class NotificationEntry
	{
		public string Id = string.Empty;
		public string ShowName = string.Empty;
		public string Episode = string.Empty;
		public string Channel = string.Empty;
		public string Email = string.Empty;
		public NotificationOptions Options = NotificationOptions.Once;
		public bool Active = false;
	}

	/// <summary>
	/// The LN reply. Its entries are written without indenting, so each child is read with
	/// ReadElementString, which leaves the reader on the next node.
	/// </summary>
	public class NotificationListResult : Result
	{
		public override void Read()
		{
			if (Reader.IsEmptyElement)
				return;
			NotificationEntry entry = null;
			while (!Reader.EOF)
			{
				if (Reader.NodeType == XmlNodeType.Element && Reader.Name == XmlStrings.Notification.NotificationElement)
				{
					entry = new NotificationEntry();
					m_list.Add(entry);
					Reader.Read();
				}
				else if (Reader.NodeType == XmlNodeType.Element && entry != null)
				{
					string name = Reader.Name;
					string value = Reader.ReadElementString();
					switch (name)
					{
						case XmlStrings.Notification.Id: entry.Id = value; break;
						case XmlStrings.Notification.ShowName: entry.ShowName = value; break;
						case XmlStrings.Notification.Episode: entry.Episode = value; break;
						case XmlStrings.Notification.Channel: entry.Channel = value; break;
						case XmlStrings.Notification.Email: entry.Email = value; break;
						case XmlStrings.Notification.Active: entry.Active = (value == Boolean.TrueString); break;
						case XmlStrings.Notification.Type:
							entry.Options = (NotificationOptions)Enum.Parse(typeof(NotificationOptions), value);
							break;
					}
				}
				else if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name == XmlStrings.Notification.NotificationsElement)
				{
					return;
				}
				else
				{
					Reader.Read();
				}
			}
		}

		public ArrayList List { get { return m_list; } }

		private ArrayList m_list = new ArrayList();
	}

	/// <summary>The CN reply: the id of the notification just created.</summary>
	public class NotificationCodeResult : Result
	{
		public string Id { get { return m_id; } }

		public override void Read()
		{
			m_id = Reader.ReadElementString();
		}

		private string m_id = string.Empty;
	}
}
