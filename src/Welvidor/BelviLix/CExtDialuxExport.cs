// ******************************** Class CExtDialuxExport ***********************************
// Class to create a Dialux export command
// *******************************************************************************************
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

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
    /// <summary>
    /// The command does not demand a dataset, so it can run in a project that has none; no view
    /// type is required either.
    /// </summary>
    [Journaling(JournalingMode.NoCommandData)]
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Automatic)]
    [ARevDatasetDemand(false)]
    [CommandId(CommandId.DialuxExport)]
    public class CExtDialuxExport : CExtBaseCommand, IDisposable
    {
        /// <summary>
        /// Native list of room ids and labels, filled in the same order as the room list in
        /// performCommandTasks, so index i names rooms[i]; it is freed in finishCommand.
        /// </summary>
        private CGeneralListItemArray m_rooms;
        /// <summary>
        /// When true, coordinateTransform returns the identity and exported points stay in the
        /// project's internal coordinates.
        /// </summary>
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
            // Inverting can throw, and that case also falls back to the identity.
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
        /// Writes the placed rooms with the lighting fixtures in them to the DIALux file beside the
        /// project (STF: a section a room with its corners and height, its luminaires' types,
        /// positions and rotations, and a section a luminaire type), in metres and degrees, in the
        /// coordinates coordinateTransform gives; a room is named by its number, or by its name
        /// when the primary identifier is 1.
        /// </summary>
        private protected override bool performCommandTasks() {
            // Only rooms with at least one boundary loop are kept, so unplaced or unenclosed
            // rooms, which give zero loops, are left out of the export.
            List<Autodesk.Revit.DB.Architecture.Room> rooms = new FilteredElementCollector(m_document).OfCategory(BuiltInCategory.OST_Rooms)
                .OfType<Autodesk.Revit.DB.Architecture.Room>().Where(r => r.GetBoundarySegments(new SpatialElementBoundaryOptions()).Count > 0).ToList();
            m_rooms = new CGeneralListItemArray();
            foreach (Autodesk.Revit.DB.Architecture.Room room in rooms) {
                // With primary identifier 1 the label is the room name, or an empty string when
                // the room has no name parameter; any other value uses the room number.
                m_rooms.add(ElemId.GetValue(room.Id), m_primaryIdentifier == 1 ? room.get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? "" : room.Number);
            }
            // With no rooms to export, a message is shown and false is returned before any file is
            // written.
            if (m_rooms.count() == 0) {
                TaskDialog.Show("BelviLix", "The project has no placed rooms to export.");
                return false;
            }
            Transform transform = coordinateTransform();
            // Only fixtures placed by a point are collected, because the casts at 380 and 383 need
            // a LocationPoint.
            List<FamilyInstance> fixtures = new FilteredElementCollector(m_document).OfCategory(BuiltInCategory.OST_LightingFixtures).OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>().Where(f => f.Location is LocationPoint).ToList();
            // Type ids in order of first appearance; a type's position plus one gives its LUM.L
            // number, so the room sections and the type sections at 399 agree.
            List<ElementId> types = new List<ElementId>();
            StringBuilder roomSections = new StringBuilder();
            // The counter indexes both m_rooms and rooms, which holds because both were filled in
            // the same order.
            for (int i = 0; i < m_rooms.count(); i++) {
                Autodesk.Revit.DB.Architecture.Room room = rooms[i];
                // Luminaire heights are written relative to this elevation, or to zero when the
                // room has no level.
                double floor = room.Level?.Elevation ?? 0.0;
                // Only the first boundary loop is used, and each segment adds its start point as a
                // corner, so a rectangular room with four segments gives four points.
                List<XYZ> corners = room.GetBoundarySegments(new SpatialElementBoundaryOptions())[0].Select(segment => transform.OfPoint(segment.GetCurve().GetEndPoint(0))).ToList();
                roomSections.Append("[ROOM.R" + (i + 1) + "]\nName=" + m_rooms.text(i) + "\nHeight=" + metres(room.UnboundedHeight) + "\nNrPoints=" + corners.Count + "\n");
                for (int c = 0; c < corners.Count; c++) {
                    roomSections.Append("Point" + (c + 1) + "=" + metres(corners[c].X) + " " + metres(corners[c].Y) + "\n");
                }
                // Every room tests every fixture, so a fixture whose point lies in no room is not
                // written at all.
                List<FamilyInstance> inRoom = fixtures.Where(f => room.IsPointInRoom(((LocationPoint)f.Location).Point)).ToList();
                roomSections.Append("NrLums=" + inRoom.Count + "\n");
                for (int l = 0; l < inRoom.Count; l++) {
                    LocationPoint location = (LocationPoint)inRoom[l].Location;
                    if (!types.Contains(inRoom[l].GetTypeId())) {
                        types.Add(inRoom[l].GetTypeId());
                    }
                    XYZ position = transform.OfPoint(location.Point);
                    // The rotation becomes a unit vector in plan and goes through the same
                    // transform as the points, so the written angle is measured in export
                    // coordinates; for example, a rotation of pi/2 with the identity transform
                    // gives (0, 1) and then 90.0 degrees.
                    XYZ direction = transform.OfVector(new XYZ(Math.Cos(location.Rotation), Math.Sin(location.Rotation), 0));
                    // X and Y are transformed, but the height is the untransformed Z minus the
                    // floor elevation.
                    roomSections.Append("Lum" + (l + 1) + "=LUM.L" + (types.IndexOf(inRoom[l].GetTypeId()) + 1) + "\nLum" + (l + 1) + ".Pos=" + metres(position.X) + " " + metres(position.Y) + " "
                        + metres(location.Point.Z - floor) + "\nLum" + (l + 1) + ".Rot=" + (Math.Atan2(direction.Y, direction.X) * 180 / Math.PI).ToString("0.0", CultureInfo.InvariantCulture) + "\n");
                }
            }
            // The header is built after the room sections because it needs the room count; the
            // sections are appended after the room list.
            StringBuilder text = new StringBuilder("[VERSION]\nSTFF=1.0.5\nProgname=BelviLix\nProgvers=" + CRevApplication.version() + "\n[PROJECT]\nName=" + m_document.Title
                + "\nDate=" + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "\nNrRooms=" + m_rooms.count() + "\n");
            for (int i = 0; i < m_rooms.count(); i++) {
                text.Append("Room" + (i + 1) + "=ROOM.R" + (i + 1) + "\n");
            }
            text.Append(roomSections);
            // The types are written in the order of the types list, so index t matches the LUM.L
            // reference written at 389.
            for (int t = 0; t < types.Count; t++) {
                ElementType type = (ElementType)m_document.GetElement(types[t]);
                text.Append("[LUM.L" + (t + 1) + "]\nName=" + type.Name + "\nManufacturer=" + (type.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER)?.AsString() ?? "") + "\n");
            }
            string file = m_rdocument.fileBeside(".stf");
            // Any existing file at that path is overwritten.
            File.WriteAllText(file, text.ToString());
            TaskDialog.Show("BelviLix", m_rooms.count() + " rooms exported to " + file + ".");
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Converts internal feet to metres with three decimals in the invariant culture; for
        /// example, 10 feet gives "3.048".
        /// </summary>
        private static string metres(double feet) {
            return UnitUtils.ConvertFromInternalUnits(feet, UnitTypeId.Meters).ToString("0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Frees the native room list when one was created.
        /// </summary>
        private protected override void finishCommand() {
            // m_rooms stays null when performCommandTasks never ran, so the delete is skipped
            // then.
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
