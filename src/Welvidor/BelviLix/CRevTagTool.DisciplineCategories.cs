/*
 * Decides whether a Revit category, passed as a numeric id, belongs to a chosen discipline, for
 * use by the surrounding tagging dialog. One protected method compares the id against a fixed list
 * of categories for each of four disciplines: ventilation, piping, electrical and other. A fifth
 * value, All, accepts every id. Any other discipline value raises an exception. The method keeps
 * no state, so callers may invoke it in any order and as often as needed.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Welvidor;
using Welvidor.BelviLix;
using System.Windows.Forms;
using System.Linq;

namespace Welvidor.BelviLix
{
    internal static partial class CRevTagTool
    {
        internal partial class CDialog2 : System.Windows.Forms.Form
        {
            /// <summary>
            /// The attribute makes the bool return value marshal as a single byte whenever it
            /// crosses an interop boundary, rather than as the default four-byte form.
            /// </summary>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            protected bool isDisciplineCategory(long category, Discipline discipline)
            {
                // The long is first narrowed to int and then reinterpreted as the enum. In C#'s
                // default unchecked context, an id outside the int range loses its high bits
                // instead of throwing. Nothing checks that the result is a defined
                // BuiltInCategory.
                BuiltInCategory builtInCat = (BuiltInCategory)(int)category;
                // All is tested before any category lookup. Every id therefore returns true under
                // All, including a number that matches no enum member.
                if (discipline == Discipline.All)
                {
                    return true;
                }
                else if (discipline == Discipline.Ventilation)
                {
                    // The case labels are stacked, so a match on any one of them returns true. An
                    // id that matches none leaves the switch and reaches the shared return false
                    // at the end of the method.
                    switch (builtInCat)
                    {
                        case BuiltInCategory.OST_DuctCurves:
                        case BuiltInCategory.OST_DuctFitting:
                        case BuiltInCategory.OST_DuctTerminal:
                        case BuiltInCategory.OST_DuctAccessory:
                        case BuiltInCategory.OST_FlexDuctCurves:
                        // This raw numeric value also appears in the piping list. An element in
                        // this category counts as both ventilation and piping.
                        case (BuiltInCategory)(-2008107):
                        case BuiltInCategory.OST_DuctInsulations:
                        case BuiltInCategory.OST_DuctLinings:
                        case BuiltInCategory.OST_PlaceHolderDucts:
                        // Mechanical equipment appears in the ventilation, piping and electrical
                        // lists. A caller that filters one discipline at a time will therefore see
                        // the same equipment under each of the three.
                        case BuiltInCategory.OST_MechanicalEquipment:
                            return true;
                    }
                }
                else if (discipline == Discipline.Piping)
                {
                    // The piping list also accepts sprinklers and plumbing fixtures alongside
                    // pipes, fittings, accessories, insulation and placeholders.
                    switch (builtInCat)
                    {
                        case BuiltInCategory.OST_PipeCurves:
                        case BuiltInCategory.OST_PipeFitting:
                        case BuiltInCategory.OST_FlexPipeCurves:
                        case BuiltInCategory.OST_PipeAccessory:
                        case BuiltInCategory.OST_Sprinklers:
                        case (BuiltInCategory)(-2008107):
                        case BuiltInCategory.OST_PipeInsulations:
                        case BuiltInCategory.OST_PlaceHolderPipes:
                        case BuiltInCategory.OST_PlumbingFixtures:
                        case BuiltInCategory.OST_MechanicalEquipment:
                            return true;
                    }
                }
                else if (discipline == Discipline.Electrical)
                {
                    // The electrical list covers conduit and cable tray runs with their fittings,
                    // wire, the device categories, fixtures and equipment. It does not cover
                    // placeholders or insulation.
                    switch (builtInCat)
                    {
                        case BuiltInCategory.OST_Conduit:
                        case BuiltInCategory.OST_CableTray:
                        case BuiltInCategory.OST_ConduitFitting:
                        case BuiltInCategory.OST_CableTrayFitting:
                        case BuiltInCategory.OST_LightingDevices:
                        case BuiltInCategory.OST_FireAlarmDevices:
                        case BuiltInCategory.OST_DataDevices:
                        case BuiltInCategory.OST_CommunicationDevices:
                        case BuiltInCategory.OST_SecurityDevices:
                        case BuiltInCategory.OST_NurseCallDevices:
                        case BuiltInCategory.OST_TelephoneDevices:
                        case BuiltInCategory.OST_Wire:
                        case BuiltInCategory.OST_MechanicalEquipment:
                        case BuiltInCategory.OST_LightingFixtures:
                        case BuiltInCategory.OST_ElectricalFixtures:
                        case BuiltInCategory.OST_ElectricalEquipment:
                            return true;
                    }
                }
                else if (discipline == Discipline.Other)
                {
                    // The other list mixes named enum members with raw negative numbers. Because
                    // an enum compares by its underlying int, each raw label matches only that
                    // exact id.
                    switch (builtInCat)
                    {
                        case (BuiltInCategory)(-2009643):
                        case (BuiltInCategory)(-2009642):
                        case (BuiltInCategory)(-2009641):
                        case (BuiltInCategory)(-2009640):
                        case (BuiltInCategory)(-2009639):
                        case (BuiltInCategory)(-2009636):
                        case (BuiltInCategory)(-2009633):
                        case (BuiltInCategory)(-2009630):
                        case (BuiltInCategory)(-2009030):
                        case BuiltInCategory.OST_Rebar:
                        case (BuiltInCategory)(-2006060):
                        case (BuiltInCategory)(-2005207):
                        case (BuiltInCategory)(-2005206):
                        case (BuiltInCategory)(-2005205):
                        case (BuiltInCategory)(-2005203):
                        case (BuiltInCategory)(-2005202):
                        case (BuiltInCategory)(-2005201):
                        case BuiltInCategory.OST_MEPSpaces:
                        case (BuiltInCategory)(-2003403):
                        case BuiltInCategory.OST_Mass:
                        case BuiltInCategory.OST_Areas:
                        case (BuiltInCategory)(-2003100):
                        case BuiltInCategory.OST_DetailComponents:
                        case BuiltInCategory.OST_Planting:
                        case (BuiltInCategory)(-2001354):
                        case BuiltInCategory.OST_SpecialityEquipment:
                        case (BuiltInCategory)(-2001336):
                        case BuiltInCategory.OST_StructuralColumns:
                        case BuiltInCategory.OST_StructuralFraming:
                        case BuiltInCategory.OST_StructuralFoundation:
                        case (BuiltInCategory)(-2001268):
                        case BuiltInCategory.OST_Site:
                        case BuiltInCategory.OST_Parking:
                        case BuiltInCategory.OST_FurnitureSystems:
                        case BuiltInCategory.OST_Casework:
                        case BuiltInCategory.OST_Parts:
                        case BuiltInCategory.OST_Assemblies:
                        case (BuiltInCategory)(-2000175):
                        case BuiltInCategory.OST_CurtainWallPanels:
                        case BuiltInCategory.OST_Rooms:
                        case BuiltInCategory.OST_GenericModel:
                        case BuiltInCategory.OST_Stairs:
                        case BuiltInCategory.OST_Furniture:
                        case BuiltInCategory.OST_Ceilings:
                        case BuiltInCategory.OST_Roofs:
                        case BuiltInCategory.OST_Floors:
                        case BuiltInCategory.OST_Doors:
                        case BuiltInCategory.OST_Windows:
                        case BuiltInCategory.OST_Walls:
                            return true;
                    }
                }
                else
                {
                    // A discipline value other than the five tested above throws rather than
                    // returning false. Any new Discipline member needs its own branch here before
                    // it can be passed in.
                    throw new ArgumentException("Unsupported discipline");
                }
                // This line is reached only when one of the four listed disciplines matched but
                // its switch found no case. For example, OST_Walls with Discipline.Ventilation
                // ends here and returns false.
                return false;
            }
        }
    }
}
