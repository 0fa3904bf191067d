/*
 * Holds items whose deletion failed and retries them on a one-shot timer. Enqueue first tries to
 * delete at once, and a failed item is added only if it is not already queued; a retry pass is
 * then scheduled one minute later. Each pass tries every queued item and removes the deleted ones
 * from the queue and from the Manager. It schedules another pass while items remain.
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

namespace EtiVo.Service {
  internal class DeletionList : Queue {
    #region Constructor
    internal DeletionList()
      : base("Deletion") {
    }

    #endregion

    #region Properties
    protected override bool ItemOwner {
      get {
        return true;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns true only when the item was deleted at once. A false result means it is now queued
    /// for retry, or was already queued.
    /// </summary>
    internal override bool Enqueue(QueueItem queueItem) {
      bool result = DeleteItemHelper(queueItem);
      if(!result) {
        if(!ContainsItem(queueItem)) {
          base.Enqueue(queueItem);
          QueueDeletion();
        }
      }
      return result;
    }

    private void QueueDeletion() {
      if(!m_queued) {
        this.Logger.Log(LogType.Info, "Scheduling a thread to run for deleting shows that are currently in use.");
        // A period of -1 ms disables repeating, so the callback runs once and DeleteShows
        // schedules any next pass. The field keeps the timer referenced so it is not collected
        // before it fires.
        m_timer = new Timer(new TimerCallback(DeleteShowsJob), null, TimeSpan.FromMinutes(1), TimeSpan.FromMilliseconds(-1)); // Don't reschedule.
        m_queued = true;
      }
    }

    private void DeleteShowsJob(Object o) {
      this.Logger.Log("Deletion thread waking up.");
      DeleteShows(o);
    }

    private void DeleteShows(Object o) {
      // Iterates the array from GetList rather than the queue itself, because DeleteItemHelper
      // dequeues items during the loop.
      QueueItem[] itemList = GetList();
      foreach(QueueItem queueItem in itemList) {
        if(queueItem != null) {
          DeleteItemHelper(queueItem);
        }
      }
      // The flag is cleared before Count is checked so that QueueDeletion can schedule the next
      // pass.
      m_queued = false;
      if(Count > 0) {
        QueueDeletion();
      }
    }

    /// <summary>
    /// On success the item is dequeued if present and removed from the system. On failure nothing
    /// changes.
    /// </summary>
    private bool DeleteItemHelper(QueueItem queueItem) {
      bool result = queueItem.TryDelete();
      if(result) {
        if(ContainsItem(queueItem)) {
          Dequeue(queueItem);
        }
        Manager.RemoveItemFromSystem(queueItem);
      }
      return result;
    }

    #endregion

    private bool m_queued = false;
    private Timer m_timer = null;
  }

  ///<summary>
  /// This exception is used when an attempt is made to add a duplicate show.
  ///</summary>
  public class DuplicateShowException : Exception {

    ///<summary>
    /// Constructs a new DuplicateShowException.
    ///</summary>
    ///<param name="message">Message string to be carried with the exception.</param>
    public DuplicateShowException(string message)
      : base(message) {
    }
  }

}
