// Replacement for the maker's library Maximinus (Threading: a background thread running queued loading tasks), written from its callers in src/.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Maximinus.Threading
{
    public class ThreadTask
    {
        private readonly Action work;

        public ThreadTask(Action work)
        {
            this.work = work;
        }

        internal void Run()
        {
            work();
        }
    }

    public class ManagedThread
    {
        private readonly Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        private readonly object sync = new object();
        private bool killed;

        public ManagedThread(ThreadPriority priority) : this(-1, priority)
        {
        }

        public ManagedThread(int hardwareThread, ThreadPriority priority)
        {
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Priority = priority;
            thread.Start();
        }

        public void AddTask(ThreadTask task)
        {
            lock (sync)
            {
                tasks.Enqueue(task);
                Monitor.Pulse(sync);
            }
        }

        public void Kill()
        {
            lock (sync)
            {
                killed = true;
                Monitor.Pulse(sync);
            }
        }

        public void KillImmediately()
        {
            Kill();
        }

        private void Loop()
        {
            while (true)
            {
                ThreadTask task;
                lock (sync)
                {
                    while (!killed && tasks.Count == 0)
                    {
                        Monitor.Wait(sync);
                    }
                    if (killed)
                    {
                        return;
                    }
                    task = tasks.Dequeue();
                }
                task.Run();
            }
        }
    }
}
