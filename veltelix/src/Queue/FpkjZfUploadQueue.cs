/*
 * Keeps a second process-wide first-in, first-out buffer of Fpkj items, separate from
 * FpkjUploadQueue's, so items enqueued here are only ever dequeued here. Every member locks on the
 * single eagerly created instance, which makes enqueue, dequeue, count and clear atomic with
 * respect to each other. DeQueue yields null when the queue is empty.
 */
using veltelix.Model;
using System.Collections;
using System.Collections.Generic;

namespace veltelix.Queue
{
    public class FpkjZfUploadQueue
    {

        private static FpkjZfUploadQueue instance = new FpkjZfUploadQueue();

        public static FpkjZfUploadQueue Instance
        {
            get
            {
                lock (instance)
                {
                    return instance;
                }

            }
        }
        /// <summary>
        /// This buffer belongs to this queue alone; clearing it leaves the other upload queue
        /// untouched.
        /// </summary>
        private Queue<Fpkj> uploadQueue = new Queue<Fpkj>();

        /// <summary>
        /// 单例初始化队列
        /// </summary>
        private FpkjZfUploadQueue()
        {

        }
        /// <summary>
        /// 进入队列
        /// </summary>
        /// <param name="val"></param>
        public void EnQueue(Fpkj val)
        {
            lock (this)
            {   
                uploadQueue.Enqueue(val);
            }
           
        }
        /// <summary>
        /// 出队列
        /// </summary>
        /// <returns></returns>
        public Fpkj DeQueue()
        {
            lock (this)
            {
                // The check and the dequeue share one lock, so two consumers cannot both pass the
                // count test for the last item.
                if (uploadQueue.Count > 0)
                    return uploadQueue.Dequeue();
                else return null;
            }
 
        }

        /// <summary>
        /// 队列个数
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            lock (this)
            {
                if (uploadQueue != null)
                {
                    return uploadQueue.Count;
                }
                else
                {
                    return 0;
                }
            }

        }

        /// <summary>
        /// 清空队列
        /// </summary>
        public void ClearQueue()
        {
            lock (this)
            {
                if (uploadQueue != null)
                {
                    uploadQueue.Clear();
                }
            }
        }
    }
}
