using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Common.Element;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
	internal static partial class CRevTagTool
	{
		internal partial class CUpdater
		{
			public CUpdater(AddInId addInId) :
				base(addInId, new Guid("e7619ae8-c95d-4fa2-9105-3e29fc8d08dd"))
			{
			}

			/// <summary>
			/// Gives each added tag the tag type that the document's configuration holds for the
			/// tagged element's category and part class, or else for its whole category; a tag
			/// with no configured type, or whose type is not loaded, keeps its type.
			/// </summary>
			public override void Execute(UpdaterData data)
			{
				Document rdoc = data.GetDocument();
				foreach (ElementId id in data.GetAddedElementIds())
				{
					IndependentTag tag = rdoc.GetElement(id) as IndependentTag;
					if (tag == null)
						continue;

					foreach (ElementId taggedId in tag.GetTaggedLocalElementIds())
					{
						Element element = rdoc.GetElement(taggedId);
						if (element == null)
							continue;

						long category = ElementBase.CategoryOf64(element);
						if (category == -1)
							continue;

						CTagInfo tagInfo = getConfig(rdoc).findEffectiveTag(category, getElementPartClass(element));
						if (tagInfo == null)
							continue;

						FamilySymbol tagType = ElementIter.FamilySymbol(rdoc, tagInfo.tagFamily, tagInfo.tagType);
						if (tagType != null && tagType.Id != tag.GetTypeId())
							tag.ChangeTypeId(tagType.Id);
						break;
					}
				}
			}

			public override ChangePriority GetChangePriority()
			{
				return ChangePriority.Annotations;
			}
		}
	}
}
