/*
 * Turns a converted segment description into a Revit MEP curve element: a pipe, duct, flex pipe,
 * flex duct, cable tray or conduit. CreateMEPCurve maps the segment's category group to a built-in
 * category and copies its end points into XYZ values. It hands creation to CreateTempMEPCurve,
 * which fills in a missing level and, for piping and ducts, a missing system type before calling
 * the matching Revit Create method. CreateMEPCurve then writes size parameters for the category
 * and, for pipes and ducts, attaches insulation found or duplicated by the two insulation helpers.
 * Every call that creates or duplicates elements changes the document, so the caller must have a
 * Revit transaction open.
 */
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

using BelviLixConvertCommonData;

namespace FenroRia
{
    /// <summary>
    /// Has only static methods and no fields, so calls share no state apart from the Revit document
    /// passed in.
    /// </summary>
    public class RevitMEPCurve
    {
        /// <summary>
        /// Returns null if the document, segment, type id or level id is null, or if either id is
        /// negative; sysId may be null because CreateTempMEPCurve substitutes a system type. Since
        /// the level id is already checked here, CreateTempMEPCurve's level fallback only helps
        /// callers that use it directly.
        /// </summary>
        public static Autodesk.Revit.DB.MEPCurve CreateMEPCurve(Autodesk.Revit.DB.Document doc, RevitMEPSegment MEPSegment, Autodesk.Revit.DB.ElementId sysId, Autodesk.Revit.DB.ElementId typeId, Autodesk.Revit.DB.ElementId levelId)
        {
            if (doc != null && MEPSegment != null && typeId != null && levelId != null)
            {
                if (typeId.IntegerValue >= 0 && levelId.IntegerValue >= 0)
                {
                    Autodesk.Revit.DB.BuiltInCategory builtInCategory;
                    // Each supported category group maps to one built-in category; any other group
                    // returns null before anything is created.
                    if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_MechanicalDuct)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves;
                    else if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_MechanicalFlexDuct)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves;
                    else if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_PlumbingPipe)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves;
                    else if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_PlumbingFlexPipe)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves;
                    else if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_ElectricalTray)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_CableTray;
                    else if (MEPSegment.RevitCateGroup == BelviLixConvertCommonData.EnumRevitCategory.RCG_ElectricalConduit)
                        builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_Conduit;
                    else
                        return null;

                    // Coordinates are copied as they are, with no unit conversion, so the
                    // segment's points must already be in Revit internal units (feet).
                    Autodesk.Revit.DB.XYZ pt1 = new Autodesk.Revit.DB.XYZ(MEPSegment.StartPoint.X, MEPSegment.StartPoint.Y, MEPSegment.StartPoint.Z);
                    Autodesk.Revit.DB.XYZ pt2 = new Autodesk.Revit.DB.XYZ(MEPSegment.EndPoint.X, MEPSegment.EndPoint.Y, MEPSegment.EndPoint.Z);

                    Autodesk.Revit.DB.MEPCurve newMEPCurve = null;
                    // An exception from element creation is passed on to the caller, so no size or
                    // insulation work is done and nothing is returned.
                    try
                    {
                        newMEPCurve = CreateTempMEPCurve(doc, builtInCategory, typeId, levelId, sysId, pt1, pt2);
                    }
                    catch (System.Exception ex)
                    {
                        throw ex;
                    }

                    // A null result, such as a Create call that produced nothing, stops the method
                    // before any parameter or insulation step.
                    if (newMEPCurve == null)
                        return null;

                    //* size
                    if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves ||
                        builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves)
                    {
                        // Pipes and flex pipes use Width as the diameter, and Height is ignored. A
                        // parameter the element does not expose comes back null and is skipped.
                        // Sizes are written as given, so they must also be in internal units.
                        Autodesk.Revit.DB.Parameter diameterP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        if (diameterP != null)
                            diameterP.Set(MEPSegment.Width);
                    }
                    else if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves ||
                             builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves)
                    {
                        // Round ducts take Width as the diameter. Any other shape sets both width
                        // and height, so a 0.5 by 0.25 segment gives a 0.5 wide, 0.25 high
                        // rectangular duct.
                        if (MEPSegment.DuctShape == BelviLixConvertCommonData.RevitMEPShape.MEPShape_Round)
                        {
                            Autodesk.Revit.DB.Parameter sizeP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                            if (sizeP != null)
                                sizeP.Set(MEPSegment.Width);
                        }
                        else
                        {
                            Autodesk.Revit.DB.Parameter widthP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                            if (widthP != null)
                                widthP.Set(MEPSegment.Width);

                            Autodesk.Revit.DB.Parameter heightP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                            if (heightP != null)
                                heightP.Set(MEPSegment.Height);
                        }
                    }
                    else if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                    {
                        // Cable trays are always sized from both Width and Height, whatever the
                        // duct shape field holds.
                        Autodesk.Revit.DB.Parameter widthP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
                        if (widthP != null)
                            widthP.Set(MEPSegment.Width);

                        Autodesk.Revit.DB.Parameter heightP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
                        if (heightP != null)
                            heightP.Set(MEPSegment.Height);
                    }
                    else if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_Conduit)
                    {
                        // Conduits have only a diameter, which is taken from Width.
                        Autodesk.Revit.DB.Parameter diameterP = newMEPCurve.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
                        if (diameterP != null)
                            diameterP.Set(MEPSegment.Width);
                    }

                    //* insulation
                    if (!string.IsNullOrWhiteSpace(MEPSegment.InsulationMaterial) && MEPSegment.InsulationThickness > 0.0001)
                    {
                        // Insulation is added only when the material name is not blank and the
                        // thickness is above 0.0001. A thickness of 0.00005 is skipped. Cable
                        // trays and conduits never get insulation, even when both values are set.
                        if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves ||
                            builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves)
                        {
                            // If the document has no pipe insulation type to match or duplicate,
                            // the helper returns null and the pipe is left without insulation,
                            // with no error raised.
                            Autodesk.Revit.DB.Plumbing.PipeInsulationType pinsType = GetOrCreatePipeInsulation(doc, MEPSegment.InsulationMaterial);
                            if (pinsType != null)
                                Autodesk.Revit.DB.Plumbing.PipeInsulation.Create(doc, newMEPCurve.Id, pinsType.Id, MEPSegment.InsulationThickness);
                        }
                        else if (builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves ||
                                 builtInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves)
                        {
                            // The duct branch works the same way, using the duct insulation types
                            // and DuctInsulation.Create on the new element's id.
                            Autodesk.Revit.DB.Mechanical.DuctInsulationType dinsType = GetOrCreateDuctInsulation(doc, MEPSegment.InsulationMaterial);
                            if (dinsType != null)
                                Autodesk.Revit.DB.Mechanical.DuctInsulation.Create(doc, newMEPCurve.Id, dinsType.Id, MEPSegment.InsulationThickness);
                        }
                    }

                    return newMEPCurve;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns null for a null document or for a null or negative type id. It also returns null
        /// when the category is not one of the six handled below, because newMEPCurve then stays
        /// null.
        /// </summary>
        public static Autodesk.Revit.DB.MEPCurve CreateTempMEPCurve(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.BuiltInCategory typeCat, Autodesk.Revit.DB.ElementId typeId, Autodesk.Revit.DB.ElementId levelId, Autodesk.Revit.DB.ElementId sysId, Autodesk.Revit.DB.XYZ point1, Autodesk.Revit.DB.XYZ point2)
        {
            if (doc == null)
                return null;

            if (typeId != null && typeId.IntegerValue >= 0)
            {
                // The level fallback tries the active view's associated level first. Views without
                // one, such as 3D views, fall back to the first Level the collector finds, which
                // is not a chosen or lowest level.
                if (levelId == null || levelId.IntegerValue == Autodesk.Revit.DB.ElementId.InvalidElementId.IntegerValue)
                {
                    if (doc.ActiveView != null && doc.ActiveView.GenLevel != null)
                        levelId = doc.ActiveView.GenLevel.Id;
                    else
                    {
                        using (Autodesk.Revit.DB.FilteredElementCollector clsCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc))
                        {
                            clsCollector.OfClass(typeof(Autodesk.Revit.DB.Level));
                            levelId = clsCollector.FirstElementId();
                        }
                    }
                }

                // A system type is filled in only for pipe and duct categories, using the first
                // matching system type in collector order. Cable trays and conduits take no
                // system, so their sysId is left as passed.
                if (sysId == null || sysId.IntegerValue == Autodesk.Revit.DB.ElementId.InvalidElementId.IntegerValue)
                {
                    using (Autodesk.Revit.DB.FilteredElementCollector clsCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc))
                    {
                        if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves || typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves)
                        {
                            clsCollector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipingSystemType));
                            sysId = clsCollector.FirstElementId();
                        }
                        else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves || typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves)
                        {
                            clsCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.MechanicalSystemType));
                            sysId = clsCollector.FirstElementId();
                        }
                    }
                }

                Autodesk.Revit.DB.MEPCurve newMEPCurve = null;

                // Pipe and duct creation uses the system id filled in above. A category that
                // matches no branch leaves the result null.
                if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                    newMEPCurve = Autodesk.Revit.DB.Plumbing.Pipe.Create(doc, sysId, typeId, levelId, point1, point2);
                else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves)
                    newMEPCurve = Autodesk.Revit.DB.Mechanical.Duct.Create(doc, sysId, typeId, levelId, point1, point2);
                else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_CableTray)
                {
                    // Cable tray and conduit creation takes no system id, and the level id goes
                    // last in the argument list.
                    Autodesk.Revit.DB.ElementId lId;
                    if (levelId != null)
                        lId = levelId;
                    else
                        lId = Autodesk.Revit.DB.ElementId.InvalidElementId;

                    newMEPCurve = Autodesk.Revit.DB.Electrical.CableTray.Create(doc, typeId, point1, point2, lId);
                }
                else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_Conduit)
                {
                    Autodesk.Revit.DB.ElementId lId;
                    if (levelId != null)
                        lId = levelId;
                    else
                        lId = Autodesk.Revit.DB.ElementId.InvalidElementId;

                    newMEPCurve = Autodesk.Revit.DB.Electrical.Conduit.Create(doc, typeId, point1, point2, lId);
                }
                else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_FlexDuctCurves)  
                {
                    // Flex creation takes a point list. The two points give a single straight flex
                    // run from start to end.
                    System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> clsPoints = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>();
                    clsPoints.Add(point1);
                    clsPoints.Add(point2);

                    newMEPCurve = Autodesk.Revit.DB.Mechanical.FlexDuct.Create(doc, sysId, typeId, levelId, clsPoints);
                }
                else if (typeCat == Autodesk.Revit.DB.BuiltInCategory.OST_FlexPipeCurves)
                {
                    System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> clsPoints = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>();
                    clsPoints.Add(point1);
                    clsPoints.Add(point2);

                    newMEPCurve = Autodesk.Revit.DB.Plumbing.FlexPipe.Create(doc, sysId, typeId, levelId, clsPoints);
                }

                return newMEPCurve;
            }
            return null;
        }

        /// <summary>
        /// Looks up pipe insulation types by name, ignoring case, so a request for "Fiberglass"
        /// matches an existing "FIBERGLASS". If nothing matches, the first existing type is
        /// duplicated under the requested name and keeps that type's other settings. The result is
        /// null only when the document has no pipe insulation types at all.
        /// </summary>
        public static Autodesk.Revit.DB.Plumbing.PipeInsulationType GetOrCreatePipeInsulation(Autodesk.Revit.DB.Document doc, string insulationName)
        {
            Autodesk.Revit.DB.FilteredElementCollector clsCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
            clsCollector.OfClass(typeof(Autodesk.Revit.DB.Plumbing.PipeInsulationType));
            var pinsTypes = clsCollector.ToElements();

            Autodesk.Revit.DB.Plumbing.PipeInsulationType resultInsType = null;
            foreach (Autodesk.Revit.DB.Plumbing.PipeInsulationType ins in pinsTypes)
            {
                if (string.Compare(ins.Name, insulationName, true) == 0)
                {
                    resultInsType = ins;
                    break;
                }
            }
            //* try to duplicate if not found
            if (resultInsType == null)
            {
                // The loop runs at most once. It serves only to take the first collected type as
                // the template for the duplicate.
                foreach (Autodesk.Revit.DB.Plumbing.PipeInsulationType ins in pinsTypes)
                {
                    resultInsType = ins.Duplicate(insulationName) as Autodesk.Revit.DB.Plumbing.PipeInsulationType;
                    break;
                }
                if (resultInsType == null)
                    return resultInsType;
            }

            return resultInsType;
        }
        /// <summary>
        /// Uses the same lookup-then-duplicate steps as the pipe helper, applied to duct insulation
        /// types.
        /// </summary>
        public static Autodesk.Revit.DB.Mechanical.DuctInsulationType GetOrCreateDuctInsulation(Autodesk.Revit.DB.Document doc, string insulationName)
        {
            Autodesk.Revit.DB.FilteredElementCollector clsCollector = new Autodesk.Revit.DB.FilteredElementCollector(doc);
            clsCollector.OfClass(typeof(Autodesk.Revit.DB.Mechanical.DuctInsulationType));
            var dinsTypes = clsCollector.ToElements();

            Autodesk.Revit.DB.Mechanical.DuctInsulationType resultInsType = null;
            foreach (Autodesk.Revit.DB.Mechanical.DuctInsulationType ins in dinsTypes)
            {
                if (string.Compare(ins.Name, insulationName, true) == 0)
                {
                    resultInsType = ins;
                    break;
                }
            }
            //* try to duplicate if not found
            if (resultInsType == null)
            {
                foreach (Autodesk.Revit.DB.Mechanical.DuctInsulationType ins in dinsTypes)
                {
                    // The duplicate becomes a new type in the document, so a later call with the
                    // same name finds it in the name search and does not duplicate again.
                    resultInsType = ins.Duplicate(insulationName) as Autodesk.Revit.DB.Mechanical.DuctInsulationType;
                    break;
                }
                if (resultInsType == null)
                    return resultInsType;
            }

            return resultInsType;
        }
    }
}
