using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.Features.Piping
{
    /// <summary>
    /// Converts rigid pipes to flexible pipes: each pipe gives way to a flex pipe of the project's
    /// first flex pipe type along the same line, of the same size and system, joined where it was.
    /// </summary>
    public class RigidToFlexPipe
    {
        public RigidToFlexPipe(UIApplication uiApplication)
        {
            m_uiDocument = uiApplication.ActiveUIDocument;
        }

        /// <summary>
        /// Converts the selected pipes, or those the user picks; false when the project has no flex
        /// pipe type.
        /// </summary>
        public bool convert()
        {
            Document document = m_uiDocument.Document;
            FlexPipeType flexType = new FilteredElementCollector(document).OfClass(typeof(FlexPipeType)).Cast<FlexPipeType>().FirstOrDefault();
            if (flexType == null)
            {
                TaskDialog.Show("BelviLix", CRevString.localStr(74404, "The project has no flex pipe type."));
                return false;
            }
            List<Element> pipes = CRevModellingUtil.selectedOrPicked(m_uiDocument, e => e is Pipe, CRevString.localStr(74405, "Select the pipes to convert to flex pipes"));
            List<ElementId> flexPipes = new List<ElementId>();
            using (Transaction transaction = new Transaction(document, CRevString.localStr(74403, "Convert to Flex pipe")))
            {
                transaction.Start();
                foreach (Pipe pipe in pipes)
                {
                    Curve line = ((LocationCurve)pipe.Location).Curve;
                    ElementId systemTypeId = pipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId;
                    FlexPipe flexPipe = FlexPipe.Create(document, systemTypeId, flexType.Id, pipe.LevelId, new List<XYZ> { line.GetEndPoint(0), line.GetEndPoint(1) });
                    flexPipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(pipe.Diameter);
                    for (int end = 0; end < 2; end++)
                    {
                        CRevModellingUtil.reconnect(pipe.ConnectorManager.Lookup(end), flexPipe.ConnectorManager.Lookup(end));
                    }
                    document.Delete(pipe.Id);
                    flexPipes.Add(flexPipe.Id);
                }
                transaction.Commit();
            }
            m_uiDocument.Selection.SetElementIds(flexPipes);
            return flexPipes.Count > 0;
        }

        private readonly UIDocument m_uiDocument;
    }
}
