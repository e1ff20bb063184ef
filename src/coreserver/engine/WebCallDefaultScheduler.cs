/*
 * Holds pending calls in one FIFO queue per priority and hands them out urgent first, then normal.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Server.Engine;
using zaltanix.coreserver.calls;

namespace zaltanix.coreserver.engine
{
	public class WebCallDefaultScheduler : IWebCallScheduler
	{

		protected Dictionary<CallBase.ePriority, Queue<CallBase>> queue = new Dictionary<CallBase.ePriority, Queue<CallBase>>();

		protected CallBase.ePriority[] priorityOrder = new CallBase.ePriority[] { CallBase.ePriority.PRIORITY_URGENT, CallBase.ePriority.PRIORITY_NORMAL, };


		public void AddRequest(CallBase callToEnqueue)
		{
			// A priority's queue is created the first time a call with that priority arrives.
			if (!queue.ContainsKey(callToEnqueue.priority))
				queue.Add(callToEnqueue.priority, new Queue<CallBase>());

			queue[callToEnqueue.priority].Enqueue(callToEnqueue);
		}

		/// <summary>
		/// Returns the oldest call of the highest listed priority that has one, or null when those
		/// queues are empty. Only priorities listed in priorityOrder are ever returned.
		/// </summary>
		public CallBase GetNextCallToProcess()
		{
			for (int i = 0; i < priorityOrder.Length; i++)
			{
				var priority = priorityOrder[i];
				if (queue.ContainsKey(priority) && (queue[priority].Count > 0))
				{
					return queue[priority].Dequeue();
				}
			}
			return null;
		}

		/// <summary>
		/// Empties every queue but keeps the queues in the dictionary.
		/// </summary>
		public void Clear()
		{
			foreach (KeyValuePair<CallBase.ePriority, Queue<CallBase>> pair in queue)
			{
				pair.Value.Clear();
			}
		}
	}
}
