/*
 * Runs a list of work items on one background thread. Items sit in an ArrayList guarded by m_lock.
 * Enqueue skips items whose signature is already queued, puts priority items first and signals the
 * worker. The worker wakes on that signal, on the service quit event or on a timeout. It then
 * hands the head item to RunQueuedItem until the list is empty or the head stops changing.
 * Subclasses shape this through RunAfterEvent, RunQueuedItem, ItemOwner and IsAbortable. Init must
 * supply the manager, and Start must run before any work is done.
 */
using System;
using System.Threading;
using System.Collections;
using System.Globalization;
using System.ServiceProcess;
using System.Collections.Generic;

using EtiVo.Lib;
using EtiVo.Interop;

namespace EtiVo.Service
{
	internal class Queue
	{
		protected Logger Logger {
			get {
				return m_logger;
			}
		}


		private object m_lock						= new object();
		private ArrayList m_queue					= new ArrayList();
		private string m_id							= string.Empty;
		private Thread m_thread						= null;
		private ManualResetEvent m_event			= null;
		private Logger m_logger 					= new Logger(LogMod.Queue);
		private QueueManager m_manager				= null;

		internal Queue(string id) {
			m_id = id;
			m_event = new ManualResetEvent(false);
		}

		internal virtual void Init(QueueManager manager) {
			m_manager = manager;
		}


		protected virtual bool ItemOwner {
			get {
				return true;
			}
		}

		/// <summary>
		/// Derived classes override to let us run immediately after queue is signalled
		/// </summary>
		protected virtual bool RunAfterEvent(bool signalled) {
			return true;
		}

		/// <summary>
		/// Derived classes override to run queued item
		/// </summary>
		protected virtual void RunQueuedItem(QueueItem item) {}


		protected virtual bool IsAbortable {
			get {
				return false;
			}
		}


		protected virtual void ThreadStartFunc() {
			while (true) {
				WaitHandle[] waitFor = new WaitHandle[2] { m_event, EtiVoServiceSurrogate.QuitEvent };
				// WaitAny returns 0 for the work event and 1 for the quit event. On a timeout
				// after Config.ThreadWaitTime it returns WaitHandle.WaitTimeout, so a timeout
				// still lets RunAfterEvent decide whether to process the queue.
				int index = WaitHandle.WaitAny(waitFor, Config.ThreadWaitTime, false);

				// quit event -- terminate thread
				if (index == 1) {
					Logger.Log("Quit event recieved on Queue {0}. Quitting.", m_id);
					return;
				}

				// not quit event. reset it if not timed out
				if (index == 0)
					m_event.Reset();

				// The event is reset before the queue is drained, so a Signal that arrives during
				// the run leaves it set and causes another pass.
				if (RunAfterEvent(index == 0)) {

					QueueItem last = null, peek = null;
					// Each pass runs the current head. A handler that removes its item lets the
					// next one come up; for [A, B] it runs A and then B. If the same item is still
					// at the head on the next peek, it is run a second time and the loop then
					// stops rather than spinning on it.
					while (true) {
						last = peek;
						peek = Peek();

						if (peek != null)
							RunQueuedItem(peek);

						if (peek == null)
							break;

						if (last == peek)
							break;
					}
				}
			}
		}

		/// <summary>
		/// Start thread worker function
		/// </summary>
		internal virtual void Start() {
			// A background thread does not keep the process alive. Start also replaces the event
			// made in the constructor, so a Signal sent before Start is seen only after the first
			// timeout.
			Thread t = new Thread(new ThreadStart(ThreadStartFunc));
			t.IsBackground = true;
			t.Name = m_id.ToString(CultureInfo.InvariantCulture);
			m_thread = t;
			m_event = new ManualResetEvent(false);
			t.Start();
		}

		/// <summary>
		/// Signals the worker thread to process the queue
		/// </summary>
		internal void Signal() {
			m_event.Set();
		}



		/// <summary>
		/// enqueue but only if the item doesnt already exist
		/// </summary>
		internal virtual bool Enqueue(QueueItem queueItem) {
			lock (m_lock) {
				int counter = 0;
				foreach (QueueItem item in m_queue) {
					// Signatures are compared case-insensitively with the invariant culture, so
					// "A.ty" and "a.TY" count as the same item and the second is rejected with
					// false.
					if (CaseInsensitiveComparer.DefaultInvariant.Compare(queueItem.Signature, item.Signature) == 0)
						return false;

					counter++;
				}
				Logger.Log("Enqueuing on {0}:{1}", m_id.ToString(), queueItem.Signature);
				if (queueItem.PriorityItem)
					m_queue.Insert(0, queueItem);
				else
					m_queue.Add(queueItem);
				// When ItemOwner is true, the item records this queue as its owner.
				if (ItemOwner)
					queueItem.Queue = this;
				queueItem.SetEnqueueTime();

				// The abortable handle lets outside code pull the item out of this queue while it
				// waits.
				if (IsAbortable) {
					QueueAbortableItem abortable = new QueueAbortableItem(this, queueItem);
					queueItem.SetAbortable(abortable);
				}
			}
			// Signal is called after the lock is released, so the worker can take the lock at
			// once.
			Signal();
			return true;
		}

		/// <summary>
		/// The match is found by case-insensitive signature. The queued instance, not the argument,
		/// is marked as priority and moved to the front. If nothing matches, nothing changes.
		/// </summary>
		internal void BoostItem(QueueItem queueItem) {
			lock (m_lock) {
				QueueItem match = null;
				int index = 0;
				foreach (QueueItem item in m_queue) {
					if (CaseInsensitiveComparer.DefaultInvariant.Compare(queueItem.Signature, item.Signature) == 0) {
						match = item;
						break;
					}
					index++;
				}
				if (match != null) {
					match.PriorityItem = true;
					m_queue.RemoveAt(index);
					m_queue.Insert(0, match);
				}
			}
		}

		/// <summary>
		/// Dequeue throws if the item is not here. When success is false, the item is only removed
		/// and goes to no other queue.
		/// </summary>
		internal void MoveToQueue(Queue queue, QueueItem queueItem, bool success) {
			Dequeue(queueItem);
			if (success)
				queue.Enqueue(queueItem);
		}

		internal void MoveToQueue(Queue queue, QueueItem queueItem) {
			MoveToQueue(queue, queueItem, true);
		}

		/// <summary>
		/// dequeue item from queue
		/// </summary>
		internal bool TryDequeue(QueueItem queueItem) {
			lock (m_lock) {
				int ix = m_queue.IndexOf(queueItem);
				if (ix == -1)
					return false;

				Logger.Log("Dequeing from {0}:{1}", m_id.ToString(), queueItem.Signature);

				if (IsAbortable)
					queueItem.SetAbortable(null);

				m_queue.RemoveAt(ix);

				return true;
			}
		}


		/// <summary>
		/// dequeue item from queue
		/// </summary>
		internal void Dequeue(QueueItem queueItem) {
			bool sucess = TryDequeue(queueItem);
			if (!sucess)
				throw new ItemNotInQueueException(m_id, queueItem.Signature);
		}


		internal bool ContainsItem(QueueItem queueItem) {
			bool val;
			lock (m_lock) {
				val = m_queue.IndexOf(queueItem) > -1;
			}
			return val;
		}

		/// <summary>
		/// Unlike Enqueue and BoostItem, this lookup and Find compare signatures exactly, with
		/// case.
		/// </summary>
		internal bool ContainsItem(string signature) {
			lock (m_lock) {
				foreach (QueueItem item in m_queue) {
					if (item.Signature == signature)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// true if queue is empty
		/// </summary>
		internal bool IsQueueEmpty {
			get {
				bool empty;
				lock (m_lock) {
					empty = (m_queue.Count == 0);
				}
				return empty;
			}
		}

		internal QueueItem Find(string showFileName) {
			lock (m_lock) {
				foreach (QueueItem item in m_queue) {
					if (showFileName == item.Signature)
						return item;
				}
			}

			return null;
		}

		/// <summary>
		/// peeks at the head item in queue
		/// </summary>
		private QueueItem Peek() {
			lock (m_lock) {
				if (m_queue.Count == 0)
					return null;

				QueueItem queueItem = (QueueItem) m_queue[0];
				return queueItem;
			}
		}

		internal QueueManager Manager {
			get {
				return m_manager;
			}
		}


		/// <summary>
		/// Returns a copy of list of items current in queue
		/// </summary>
		internal QueueItem[] GetList() {
			lock (m_lock) {
				QueueItem[] newArray = new QueueItem[m_queue.Count];
				m_queue.CopyTo(newArray);
				return newArray;
			}
		}


		internal int Count {
			get {
				return m_queue.Count;
			}
		}


		internal int IndexOf(QueueItem item) {
			return m_queue.IndexOf(item);
		}


		protected class QueueAbortableItem : Addin.IAbortable {
			private QueueItem m_item;
			private Queue m_queue;

			internal QueueAbortableItem(Queue queue, QueueItem item) {
				m_item = item;
				m_queue = queue;
			}

			public bool Abort() {
				// The whole check-and-remove runs under a lock on the list itself. The failure
				// message is set only when the item was actually removed.
				lock (m_queue.m_queue) {
					bool result = false;
					if (m_queue.ContainsItem(m_item)) {
						if (m_queue.TryDequeue(m_item)) {
							m_item.SetFailure("Show processing was aborted by user.");
							result = true;
						}
					}
					return result;
				}
			}
		}
	}
}
