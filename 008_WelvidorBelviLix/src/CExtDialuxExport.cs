// ******************************** Class CExtDialuxExport ***********************************
// Class to create a Dialux export command
// *******************************************************************************************
using System;

using Welvidor;
using static MCREV.MrvGlobal;
using static MCREV.CRvtBomAdjust;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Models;
using Welvidor.BelviLix.Models.Common;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.BelviLix.InstallationTools;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.Feature.Core.IFC;
using Welvidor.BelviLix.Interop.Calculation;
using Welvidor.BelviLix.SelectionBox;
using Welvidor.BelviLix.Common;
using Welvidor.BelviLix.Command;
using Welvidor.BelviLix.Common.ErrorHandling;
using Welvidor.BelviLix.UIAdapters;
using Welvidor.RevitCommonUtils;
using RevitCommonUtilsDotNet;
using System.Windows;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Automatic)]
    [ARevDatasetDemand(false)]
    [CommandId(CommandId.DialuxExport)]
    public class CExtDialuxExport : CExtBaseCommand, IDisposable
    {
        private CGeneralListItemArray m_rooms;
        private bool m_useProjectNorth;
        /// <summary>
        /// Primary identifier setting, kept as an int.
        /// </summary>
        private int m_primaryIdentifier;

        private void releaseResources() {
        }

        #region Protected methods
        /// <summary>
        /// Gives the transform used for export coordinates. With project north it is the identity;
        /// otherwise it is the inverse of the active project location transform.
        /// </summary>
        protected Transform coordinateTransform() {
            if (m_useProjectNorth) {
                Transform result = Transform.Identity;
                GC.KeepAlive(this);
                return result;
            }
            try
            {
                Transform transform = m_document.ActiveProjectLocation.GetTransform();
                // Only a conformal transform is inverted. A null or non-conformal transform falls
                // back to the identity.
                if (transform != null && transform.IsConformal) {
                    Transform result = transform.Inverse;
                    GC.KeepAlive(this);
                    return result;
                }
                Transform result2 = Transform.Identity;
                GC.KeepAlive(this);
                return result2;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // the Transform can’t be inverted.
                Transform result3 = Transform.Identity;
                GC.KeepAlive(this);
                return result3;
            }
        }
        #endregion

        /// <summary>
        /// Frees the native room list when one was created.
        /// </summary>
        private protected override void finishCommand() {
            CGeneralListItemArray rooms = this.m_rooms;
            if (rooms != null) {
                CGeneralListItemArray.delete(rooms);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposing releases resources only when called from Dispose, not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                releaseResources();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
