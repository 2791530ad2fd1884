/*
 * Holds the clean-up state for a project document and performs the revision removal step. The
 * constructor stores the document and starts an empty failure map keyed by long.
 * deleteAllReversions first creates a new revision in its own committed transaction. It then
 * collects every other valid revision element and passes the list to deleteElements, whose result
 * it returns. Subscribers to itemGeneralized are notified through raise_itemGeneralized.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    partial class CRevProjectCleanUp
    {
        public CRevProjectCleanUp(Document doc)
        {
            m_document = doc;
            m_failed = new Dictionary<long, string>();
            m_dmyArgs = new EventArgs();
        }

        public bool deleteAllReversions()
        {
            List<Element> toDelete = null;
            Transaction trans = null;
            Revision vNew = null;
            ElementId vNewId = null;

            Document doc = m_document;

            toDelete = new List<Element>();
            vNewId = null;

            // The new revision is created and committed before revisions are listed, so it appears
            // among them. Keeping it means the project still has one revision once the others are
            // gone.
            using (Transaction t = new Transaction(doc, "creating new revision in project"))
            {
                trans = t;
                trans.Start();

                vNew = Autodesk.Revit.DB.Revision.Create(doc);

                if (vNew != null)
                    vNewId = vNew.Id;

                trans.Commit();

                IEnumerator<ElementId> itr = null;

                itr = Autodesk.Revit.DB.Revision.GetAllRevisionIds(doc).GetEnumerator();

                if (itr != null)
                {
                    try
                    {
                        while (itr.MoveNext())
                        {
                            ElementId currentRev = null;
                            Element element = null;

                            currentRev = itr.Current;

                            element = doc.GetElement (currentRev);

                            // The new revision is skipped by id. Example: with revisions A and B
                            // plus the new N, toDelete ends up holding A and B. If Create returned
                            // null, vNewId stays null and no revision is skipped.
                            if (currentRev != vNewId
                                && element != null
                                && element.IsValidObject)
                            {
                                toDelete.Add(element);
                            }
                        }
                    }
                    finally
                    {
                        if (itr != null)
                        {
                            itr.Dispose();
                            itr = null;
                        }
                    }
                }

                GC.KeepAlive(this);
                // By this point the creation transaction is already committed, so deleteElements
                // is not called inside an open transaction.
                return deleteElements(toDelete);
            }
        }

        public event EventHandler itemGeneralized;

        protected void raise_itemGeneralized(Object value0, EventArgs value1)
        {
            EventHandler itemGeneralizedEvent = null;

            // The handler is copied to a local, so a subscriber removed after the null check
            // cannot cause a call through null.
            itemGeneralizedEvent = itemGeneralized;

            if (itemGeneralizedEvent != null)
            {
                itemGeneralizedEvent(value0, value1);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Callers see entries added later and can change
        /// it.
        /// </summary>
        public Dictionary<long, string> failed
        {
            get
            {
                Dictionary<long, string> m_failedRetVal = m_failed;

                return m_failedRetVal;
            }
        }

        // private field, defining properties if needed
        private Autodesk.Revit.DB.Document m_document;
        private Dictionary<long, string> m_failed;
        private EventArgs m_dmyArgs;
    }
}
