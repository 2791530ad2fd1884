/*
 * Collects, by a breadth-first walk over connector links from the selected segment, the elements
 * an offset change affects. Horizontal segments and other fittings are queued and walked further.
 * Sloped or vertical segments and elements with a collar length parameter end the walk at them.
 * The seen set visits each element once, so loops in the network end. The lists are filled only in
 * the constructor; the two All properties build new lists on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Common.Element;

namespace Welvidor.BelviLix.Features.Common
{
    /// <summary>
    /// The part of the network that a segment's offset change moves: the horizontal segments joined
    /// to it through fittings, and those fittings, move; the sloped or vertical segments at its
    /// border stretch at their joined end; air terminals with an adjustable collar may stay where
    /// they are.
    /// </summary>
    public class ChangeSegmentOffsetElements
    {
        public const string ParamNameCollarLength = "Collar Length";
        public const string ParamNameMinCollarLength = "Minimum Collar Length";
        public const string ParamNameMaxCollarLength = "Maximum Collar Length";

        public ChangeSegmentOffsetElements(CRevCurveElement selected)
        {
            SelectedElement = selected;
            Queue<Element> queue = new Queue<Element>();
            // Seeding the set with the selected segment skips links that lead back to it.
            HashSet<long> seen = new HashSet<long> { selected.element.Id.Value };
            // The selected segment moves whatever its slope; it is the only element added without
            // the horizontal check.
            MovedElements.Add(selected.curve);
            queue.Enqueue(selected.element);
            while (queue.Count > 0)
            {
                foreach (Connector connector in connectorsOf(queue.Dequeue()))
                {
                    foreach (Connector joined in connector.AllRefs)
                    {
                        Element owner = joined.Owner;
                        // An element joined at two connectors is handled only at the first, so a
                        // stretched segment contributes one connector.
                        if (!seen.Add(owner.Id.Value))
                        {
                            continue;
                        }
                        if (owner is MEPCurve curve)
                        {
                            if (isHorizontal(curve))
                            {
                                MovedElements.Add(curve);
                                queue.Enqueue(curve);
                            }
                            else
                            {
                                // The connector recorded is the one on the stretching segment at
                                // its joined end; the segment is not queued, so the walk stops
                                // there.
                                StretchedConnectors.Add(joined);
                            }
                        }
                        else if (owner.LookupParameter(ParamNameCollarLength) != null)
                        {
                            // Terminals are not queued, so nothing beyond them is collected.
                            CollarChangeableTerminal.Add((FamilyInstance)owner);
                        }
                        else
                        {
                            // Any other owner, such as a fitting, moves with the segment and is
                            // walked on.
                            MovedFittings.Add(owner);
                            queue.Enqueue(owner);
                        }
                    }
                }
            }
        }

        public CRevCurveElement SelectedElement { get; private set; }

        public List<MEPCurve> MovedElements { get; } = new List<MEPCurve>();

        public List<Element> MovedFittings { get; } = new List<Element>();

        /// <summary>
        /// The connectors, on the segments that stretch, that are joined to the moving part.
        /// </summary>
        public List<Connector> StretchedConnectors { get; } = new List<Connector>();

        public List<FamilyInstance> CollarChangeableTerminal { get; } = new List<FamilyInstance>();

        public List<Element> AllElements
        {
            get { return MovedElements.Cast<Element>().Concat(MovedFittings).Concat(StretchedConnectors.Select(c => c.Owner)).Concat(CollarChangeableTerminal).ToList(); }
        }

        public List<CRevDetailedElement> AllDetailedElements
        {
            get { return AllElements.Select(e => new CRevDetailedElement(e)).ToList(); }
        }

        internal static IEnumerable<Connector> connectorsOf(Element element)
        {
            // Elements that are neither segments nor family instances with an MEP model give no
            // connectors and end the walk.
            ConnectorManager manager = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? Enumerable.Empty<Connector>() : manager.Connectors.Cast<Connector>();
        }

        private static bool isHorizontal(MEPCurve curve)
        {
            Curve line = (curve.Location as LocationCurve)?.Curve;
            // The tolerance is in Revit's internal feet; a segment without a location curve counts
            // as not horizontal and stretches.
            return line != null && Math.Abs(line.GetEndPoint(0).Z - line.GetEndPoint(1).Z) < 1e-6;
        }
    }
}
