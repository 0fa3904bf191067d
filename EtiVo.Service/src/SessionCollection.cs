/*
 * Keeps a list of Session objects, locked on every change so sessions can be added and removed
 * from different threads, and aborts every held session at once through KillSessions.
 */
using System.Collections;

namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for SessionCollection.
	/// </summary>
	internal class SessionCollection
	{
		private ArrayList m_sessionList = new ArrayList();

		internal SessionCollection()
		{
		}

		internal void Add(Session session)
		{
			lock(m_sessionList)
			{
				m_sessionList.Add(session);
			}
		}

		internal void Remove(Session session)
		{
			lock(m_sessionList)
			{
				m_sessionList.Remove(session);
			}
		}

		internal void KillSessions()
		{
			lock(m_sessionList)
			{
				foreach (Session session in m_sessionList)
				{
					session.ForceAbort();
				}
			}
		}
	}
}
