/*
 * Provides a single-consumer work queue. CreateQueue starts a named thread running DequeueLoop.
 * Enqueue adds items under a lock on objItems and wakes waiters; the loop takes one item at a time
 * and runs the handler outside the lock before counting it. WaitUntilHandled blocks until the
 * handled count reaches the enqueued count seen at the call.
 */
using System.Collections.Generic;
using System.Threading;

namespace RENBEMEX.Zeus.ZeusQueue
{
    public enum ZEBUS_QUEUE_TYPE
    {
        ZEBUS_QUEUE_SINGLE_THREADED
    }

    public class ZeusQueue
    {
        public delegate void DataDequeueHandlerDelegate(object objData);
        public event DataDequeueHandlerDelegate DataDequeueHandlerDelegateFunction;
        private readonly Queue<object> objItems = new Queue<object>();
        /// <summary>
        /// Both counters change only under the objItems lock, and lHandled never passes lEnqueued.
        /// </summary>
        private long lEnqueued;
        private long lHandled;

        public static ZeusQueue CreateQueue(string strQueueName, bool bIsBackground, ZEBUS_QUEUE_TYPE eQueueType)
        {
            ZeusQueue objQueue = new ZeusQueue();
            Thread objThread = new Thread(objQueue.DequeueLoop);
            objThread.Name = strQueueName;
            // A background thread does not keep the process alive, and the loop never exits on its
            // own.
            objThread.IsBackground = bIsBackground;
            objThread.Start();
            return objQueue;
        }

        public void Enqueue(object objData)
        {
            lock (objItems)
            {
                objItems.Enqueue(objData);
                lEnqueued++;
                // PulseAll is used because one monitor serves both the consumer and
                // WaitUntilHandled callers.
                Monitor.PulseAll(objItems);
            }
        }

        // Returns once every item enqueued before the call has been handled.
        public void WaitUntilHandled()
        {
            lock (objItems)
            {
                // Snapshot: with 5 enqueued and 3 handled, this waits for two more; items added
                // later are not waited for.
                long lTarget = lEnqueued;
                while (lHandled < lTarget)
                {
                    Monitor.Wait(objItems);
                }
            }
        }

        private void DequeueLoop()
        {
            while (true)
            {
                object objData;
                lock (objItems)
                {
                    while (objItems.Count == 0)
                    {
                        Monitor.Wait(objItems);
                    }
                    objData = objItems.Dequeue();
                }
                // Running outside the lock lets Enqueue proceed during a slow handler; with no
                // subscriber, the item is dropped but still counted.
                DataDequeueHandlerDelegateFunction?.Invoke(objData);
                lock (objItems)
                {
                    lHandled++;
                    Monitor.PulseAll(objItems);
                }
            }
        }
    }
}
