using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace NorroVan.Utils
{
    /// <summary>
    /// Runs work that a window asks for in Revit's API context: each request waits for the external
    /// event, which Revit raises when it is idle, and runs there in the order asked.
    /// </summary>
    public class ExternalEventHelper : IExternalEventHandler
    {
        private readonly Queue<Action<UIApplication>> m_requests = new Queue<Action<UIApplication>>();
        private readonly ExternalEvent m_event;
        private string m_name = "";

        /// <summary>
        /// Made in a command, where Revit lets an external event be created.
        /// </summary>
        public ExternalEventHelper(UIApplication app)
        {
            m_event = ExternalEvent.Create(this);
        }

        public void Invoke(Action<UIApplication> action, string name)
        {
            lock (m_requests)
            {
                m_requests.Enqueue(action);
            }
            m_name = name;
            m_event.Raise();
        }

        public void Execute(UIApplication app)
        {
            while (true)
            {
                Action<UIApplication> action;
                lock (m_requests)
                {
                    if (m_requests.Count == 0)
                    {
                        return;
                    }
                    action = m_requests.Dequeue();
                }
                action(app);
            }
        }

        public string GetName()
        {
            return m_name;
        }
    }
}
