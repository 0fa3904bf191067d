/*
 * Exception for an item missing from a named queue; the QueueItem overload uses the item's
 * Signature as its name.
 */
using System;
using System.Globalization;

namespace EtiVo.Service {
	internal class ItemNotInQueueException : Exception {
		internal ItemNotInQueueException (string queueName, string itemName) : 
			base (string.Format (CultureInfo.InvariantCulture,
            "Item {0} does not exist in queue {1}", itemName, queueName)) {
		}

		internal ItemNotInQueueException (string queueName, QueueItem item) : this (queueName, item.Signature) {
		}
	}
}
