// Revit's stand-in: an element's status in a phase (Element.GetPhaseStatus), from the phases it was created
// and demolished in (PHASE_CREATED, PHASE_DEMOLISHED) in the order of the document's phases.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ElementOnPhaseStatus { None, Past, Existing, Demolished, New, Future, Temporary, NotApplicable }

    public partial class Element
    {
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
        {
            var phases = Document.Phases.Select(p => p.Id.Value).ToList();
            int phase = phases.IndexOf(phaseId.Value);
            ElementId created = get_Parameter(BuiltInParameter.PHASE_CREATED)?.AsElementId();
            if (phase < 0 || created == null) return ElementOnPhaseStatus.NotApplicable;
            ElementId demolished = get_Parameter(BuiltInParameter.PHASE_DEMOLISHED)?.AsElementId();
            int gone = demolished == null ? -1 : phases.IndexOf(demolished.Value);
            if (gone >= 0 && gone <= phase) return gone == phase ? ElementOnPhaseStatus.Demolished : ElementOnPhaseStatus.Past;
            int made = phases.IndexOf(created.Value);
            return made > phase ? ElementOnPhaseStatus.Future : made == phase ? ElementOnPhaseStatus.New : ElementOnPhaseStatus.Existing;
        }
    }
}
