using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Runs tasks on Revit's API thread: a task queued from a modeless window or another thread runs
    /// when Revit next raises the manager's external event.
    /// </summary>
    public class ExternalTaskManager : IExternalEventHandler, IDisposable
    {
        public ExternalTaskManager()
        {
            m_event = ExternalEvent.Create(this);
        }

        public void enqueue(Action<UIApplication> task)
        {
            lock (m_tasks)
            {
                m_tasks.Enqueue(task);
            }
            m_event.Raise();
        }

        public void Execute(UIApplication app)
        {
            while (true)
            {
                Action<UIApplication> task;
                lock (m_tasks)
                {
                    if (m_tasks.Count == 0)
                    {
                        return;
                    }
                    task = m_tasks.Dequeue();
                }
                task(app);
            }
        }

        public string GetName()
        {
            return "BelviLix tasks";
        }

        public void Dispose()
        {
            m_event.Dispose();
        }

        private readonly ExternalEvent m_event;

        private readonly Queue<Action<UIApplication>> m_tasks = new Queue<Action<UIApplication>>();
    }
}
