/*
 * Builds a tree of taggable items for a Revit document and shows it in a dialog. There is one item
 * for each category that has a tag category, with that category's part classes as its children.
 * Each item is filled with the tag types loaded for its tag category and with the tag the
 * document's configuration holds. When the dialog returns OK, the configuration is cleared,
 * refilled from the items' tags keyed by category and part class (-1 for a category-wide tag) and
 * saved. Configurations are cached per document in a static dictionary, read on first use and
 * dropped by closeDocument. Other helpers delete a tag type in a transaction and open a family for
 * editing through a copy saved in the temp folder.
 */
namespace Welvidor.BelviLix
{
	using System;
    using System.IO;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;
	using Welvidor;
	using Welvidor.RevitAPI.Element;

	internal static partial class CRevTagTool
	{
		#region Private classes

		/// <summary>
		/// A tag type identified by its family name and type name. Both must be non-empty at
		/// construction, though the setters accept any value afterwards.
		/// </summary>
		internal class CTagType
		{
			#region Construction and destruction

			public CTagType(String familyName, String name)
            {
                if (String.IsNullOrEmpty(familyName))
                    throw new System.ArgumentException("familyName");

                if (String.IsNullOrEmpty(name))
                    throw new System.ArgumentException("name");

                m_familyName = familyName;
                m_name = name;
            }

			#endregion

			#region Properties

			public String familyName
			{
				get
				{
					return m_familyName;
				}

				set
				{
					m_familyName = value;
				}
			}

			public String name
			{
				get
				{
					return m_name;
				}

				set
				{
					m_name = value;
				}
			}

			/// <summary>
			/// Joins the family and type with a comma and space. For example, family "Pipe Tag" and
			/// type "Size" give "Pipe Tag, Size".
			/// </summary>
			public String fullName
			{
				get
				{
					String result = m_familyName + ", " + m_name;
					GC.KeepAlive(this);
					return result;
				}
			}
			#endregion

			/// <summary>
			/// Both arguments must be non-null. They are equal when they are the same object, or
			/// when the type names and then the family names compare equal under the current
			/// culture. That comparison is case-sensitive.
			/// </summary>
			[return: MarshalAs(UnmanagedType.U1)]
			static public bool isEqual(CTagType o1, CTagType o2)
			{
				if (o1 == null)
					throw new ArgumentException("o1 is null");

				if (o2 == null)
					throw new ArgumentException("o2 is null");

				if (ReferenceEquals(o1, o2))
					return true;

				if (String.Compare(o1.name, o2.name, StringComparison.CurrentCulture) != 0)
                    return false;

                if (String.Compare(o1.familyName, o2.familyName, StringComparison.CurrentCulture) != 0)
                    return false;

				return true;
			}

			protected String m_familyName;
            protected String m_name;
		}


		/// <summary>
		/// Abstract node of the tag tree. It holds a display name, a parent link, its own child
		/// list, the tag category, an optional own list of available tag types and the chosen tag.
		/// Each subclass decides which Revit elements the node matches.
		/// </summary>
		internal abstract class CTaggableItem
		{
			#region Construction and destruction

            /// <summary>
            /// Children and available tags are copied into new lists, so later changes to the
            /// caller's lists do not reach the item, and a null element in either list throws. A
            /// null tagsAvailable leaves the item without its own list, so getTagsAvailable falls
            /// back to the parent. The tag is stored without being checked against the available
            /// tags, and the parent is not given this item as a child.
            /// </summary>
            public CTaggableItem(String name, CTaggableItem parent, IList<CTaggableItem> children, long tagCategory, IList<CTagType> tagsAvailable, CTagType tag)
            {
                if (String.IsNullOrEmpty(name))
                    throw new ArgumentException("name");

                // -1 is the value getTagCategory returns for a category that has no tags, so such
                // an item cannot be built.
                if (tagCategory == -1)
                    throw new ArgumentException("tagCategory");

                m_name = name;
                m_parent = parent;
                m_children = new List<CTaggableItem>();
                m_tagCategory = tagCategory;
                m_tagsAvailable = null;
                m_tag = tag;

                if (children != null)
                {
                    foreach (CTaggableItem child in children)
                    {
                        if (child == null)
                            throw new ArgumentException("Null element in children collection.");

                        m_children.Add(child);
                    }
                }

                if (tagsAvailable != null)
                {
                    m_tagsAvailable = new List<CTagType>();
                    foreach (CTagType tagType in tagsAvailable)
                    {
                        if (tagType == null)
                            throw new ArgumentException("Invalid element in tagsAvailable collection.");

                        m_tagsAvailable.Add(tagType);
                    }
                }
                GC.KeepAlive(this);
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public abstract bool matchesToElement(Element element);

			#endregion

			#region Properties

			public String name
			{
				get
				{
					return m_name;
				}
			}

			public CTaggableItem parent
			{
				get
				{
					return m_parent;
				}
			}

			/// <summary>
			/// Returns the item's own list rather than a copy, so callers that change it change the
			/// item.
			/// </summary>
			public IList<CTaggableItem> children
			{
				get
				{
					return m_children;
				}
			}

			public long tagCategory
			{
				get
				{
					return m_tagCategory;
				}
			}

			/// <summary>
			/// Setting null drops both the list and the chosen tag. Otherwise the values are
			/// copied, and a chosen tag not found among them by CTagType.isEqual is cleared, so
			/// after a completed set the tag lies within the item's own list.
			/// </summary>
			public IList<CTagType> tagsAvailable
			{
				get
				{
					return m_tagsAvailable;
				}

				set
				{
					m_tagsAvailable = null;
					if (value == null)
						m_tag = null;
					else
					{
						m_tagsAvailable = new List<CTagType>();
						foreach (CTagType tagType in value)
						{
							if (tagType == null)
								throw new ArgumentException("Invalid element in tagsAvailable collection.");

							m_tagsAvailable.Add(tagType);
						}

						if (m_tag != null)	// If already set, check that it is among the available tags
						{
							bool isAvailable = false;
							foreach (CTagType cur in m_tagsAvailable)
							{
								if (CTagType.isEqual(m_tag, cur))
								{
									isAvailable = true;
									break;
								}
							}

							if (!isAvailable)
								m_tag = null;
						}
					}
				}
			}

			/// <summary>
			/// Unlike the tagsAvailable setter, this accepts any tag, including one outside the
			/// available list.
			/// </summary>
			public CTagType tag
			{
				get
				{
					return m_tag;
				}

				set
				{
					m_tag = value;
				}
			}
			#endregion

			#region Other methods

			/// <summary>
			/// Appends the child without touching the child's parent link, which is fixed by the
			/// child's constructor. Callers pass this item as the parent there, as
			/// editConfiguration does.
			/// </summary>
			public void addChild(CTaggableItem child)
			{
				if (child == null)
					throw new System.ArgumentNullException("child");

				if (m_children == null)
					m_children = new List<CTaggableItem>();

				m_children.Add(child);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Walks up the parent chain to the first item that has its own list, and returns a new
			/// empty list when no ancestor has one. A part class built with null tagsAvailable
			/// under a category therefore gets the category's own list object.
			/// </summary>
			public IList<CTagType> getTagsAvailable()
			{
				IList<CTagType> result;
				if (tagsAvailable != null)
					result = tagsAvailable;
				else if (parent != null)
				{
					IList<CTagType> temp = parent.getTagsAvailable();
					GC.KeepAlive(this);
					result = temp;
				}
				else
					result = new List<CTagType>();

				return result;
			}

			#endregion

			protected String m_name;
			protected CTaggableItem m_parent;
            protected List<CTaggableItem> m_children;
			protected long m_tagCategory;
			protected List<CTagType> m_tagsAvailable;
            protected CTagType m_tag;
		}


		/// <summary>
		/// Node for a Revit category. It matches an element whose category id, read as a 64-bit
		/// value, equals the item's id.
		/// </summary>
		internal class CCategory : CTaggableItem
		{
			#region Construction and destruction

			public CCategory(String name, CTaggableItem parent, IList<CTaggableItem> children, long tagCategory, IList<CTagType> tagsAvailable, CTagType tag, ElementId id) :
				base(name, parent, children, tagCategory, tagsAvailable, tag)
            {
                // A null id is rejected here, after the base constructor has already checked the
                // other arguments.
                if (id == null)
                    throw new System.ArgumentNullException("id");

                m_id = id;
            }
			#endregion

			#region Properties

			public ElementId id
			{
				get
				{
					return m_id;
				}
			}
			#endregion

			#region Other methods

			[return: MarshalAs(UnmanagedType.U1)]
			override public bool matchesToElement(Element element)
			{
				if (element == null)
					return false;

				// Both sides are compared as long values, so the check does not depend on how the
				// ElementId stores its value.
				long id64 = ElemId.GetValue(id);

				long category64 = Welvidor.BelviLix.Common.Element.ElementBase.CategoryOf64(element);
				if (id64 != category64)
				{
					GC.KeepAlive(this);
					return false;
				}

				return true;
			}
			#endregion

			protected ElementId m_id;
		}


		/// <summary>
		/// Node for a part class under a category. Its id is a plain integer that is compared with
		/// the element's part-class parameter.
		/// </summary>
		internal class CPartClass : CTaggableItem
		{
			#region Construction and destruction

			public CPartClass(String name, CTaggableItem parent, IList<CTaggableItem> children, long tagCategory, IList<CTagType> tagsAvailable, CTagType tag, int id) :
				base(name, parent, children, tagCategory, tagsAvailable, tag)
			{
				m_id = id;
			}
			#endregion

			#region Properties

			public int id
			{
				get
				{
					return m_id;
				}
			}
			#endregion

			#region Other methods

			/// <summary>
			/// An element matches when its part class equals this id and the parent item also
			/// matches. A part class without a parent never matches. For example, id 702 under the
			/// cable tray fitting category matches only cable tray fittings whose part class is
			/// 702.
			/// </summary>
			[return: MarshalAs(UnmanagedType.U1)]
			override public bool matchesToElement(Element element)
			{
				if (element == null)
					return false;

				int idOf = id;

				// getElementPartClass returns -1 when neither the instance nor its type carries
				// the parameter.
				int partClassOf = getElementPartClass(element);
				if (idOf != partClassOf)
				{
					GC.KeepAlive(this);
					return false;
				}

				// The category check runs only after the part-class check has passed, so most
				// elements are rejected without the parent lookup.
				CTaggableItem parentItem = parent;
				if (parentItem == null)
					return false;

				if (!parentItem.matchesToElement(element))
				{
					GC.KeepAlive(this);
					return false;
				}

				return true;
			}
			#endregion

			protected int m_id;
		}


		/// <summary>
		/// Groups taggable items under an integer id. Items are copied into a new list on
		/// construction, and a null item throws there or in addItem.
		/// </summary>
		private class CDiscipline
		{
			#region Construction and destruction

			public CDiscipline(int id, IList<CTaggableItem> items)
			{
				m_id = id;
				m_items = new List<CTaggableItem>();

				if (items != null)
				{
					foreach (CTaggableItem cur in items)
					{
						if (cur == null)
							throw new ArgumentException("Null element in items collection");

						m_items.Add(cur);
					}
				}
				GC.KeepAlive(this);
			}
			#endregion

			#region Other methods

			public void addItem(CTaggableItem item)
			{
				if (item == null)
					throw new System.ArgumentNullException("item");

				m_items.Add(item);
				GC.KeepAlive(this);
			}
			#endregion

			#region Properties

			public int id
			{
				get
				{
					return m_id;
				}
			}

			public IList<CTaggableItem> items
			{
				get
				{
					return m_items;
				}
			}
			#endregion

			protected int m_id;
			protected List<CTaggableItem> m_items;
		}


		/// <summary>
		/// One configured tag: the category and part class it applies to, plus the family and type
		/// names of the tag. A partClassId of -1 marks a category-wide entry, which is how
		/// editConfiguration stores category tags.
		/// </summary>
		private class CTagInfo
		{
			#region Construction and destruction

			public CTagInfo(long category, int partClassId, String tagFamily, String tagType)
			{
				if (category == -1)
					throw new ArgumentException("category is invalid");

				if (String.IsNullOrEmpty(tagFamily))
					throw new ArgumentException("tagFamily is null or empty");

				if (String.IsNullOrEmpty(tagType))
					throw new ArgumentException("tagType is null or empty");

				m_category = category;
				m_partClassId = partClassId;
				m_tagFamily = tagFamily;
				m_tagType = tagType;
			}
			#endregion

			#region Properties

			public long category
			{
				get
				{
					return m_category;
				}
			}

			public int partClassId
			{
				get
				{
					return m_partClassId;
				}
			}

			public String tagFamily
			{
				get
				{
					return m_tagFamily;
				}
			}

			public String tagType
			{
				get
				{
					return m_tagType;
				}
			}
			#endregion

			protected long m_category;
			protected int m_partClassId;
			protected String m_tagFamily;
			protected String m_tagType;
		}


		private partial class CTagConfig
		{
			#region Construction and destruction

			public CTagConfig()
			{
				// The outer key is the category id and the inner key is the part class, with -1
				// used for the category-wide tag.
				m_tags = new Dictionary<long /*category*/, Dictionary<int /*part class*/, CTagInfo>>();
			}
			#endregion

			#region Other methods

			/// <summary>
			/// Exact lookup that returns null unless an entry exists for this category and exactly
			/// this part class. It does not fall back to the category-wide -1 entry.
			/// </summary>
			public CTagInfo findTag(long category, int partClassId)
			{
				if (category == -1)
					throw new System.ArgumentException("category is invalid");

                Dictionary<int, CTagInfo> parts = null;
                if (!m_tags.TryGetValue(category, out parts) || parts == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

				CTagInfo result = null;
				if (!parts.TryGetValue(partClassId, out result) || result == null)
				{
					GC.KeepAlive(this);
					return null;
				}

				return result;
			}


			/// <summary>
			/// Tries the exact part class first, then falls back to the category-wide entry stored
			/// under -1. For example, with entries for (category, -1) and (category, 702), asking
			/// for 703 returns the -1 entry while asking for 702 returns its own entry.
			/// </summary>
			public CTagInfo findEffectiveTag(long category, int partClassId)
			{
				if (category == -1)
					throw new System.ArgumentException("category is invalid");

                Dictionary<int, CTagInfo> parts = null;
                if (!m_tags.TryGetValue(category, out parts) || parts == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

				CTagInfo result = null;
				if (parts.TryGetValue(partClassId, out result) && result != null)
				{
					GC.KeepAlive(this);
					return result;
				}

				// When the caller asked for -1 itself, the fallback key equals the one just tried,
				// so the method stops here.
				if (partClassId == -1)
					return null;

				result = null;
				if (parts.TryGetValue(-1, out result) && result != null)
				{
					GC.KeepAlive(this);
					return result;
				}

				return null;
			}


			/// <summary>
			/// Drops every entry by replacing the map. editConfiguration calls this before
			/// refilling the configuration from the dialog's items.
			/// </summary>
			public void clear()
			{
				m_tags = new Dictionary<long /*category*/, Dictionary<int /*part class*/, CTagInfo>>();
			}


			/// <summary>
			/// Creates the inner map the first time a category is used. A second tag for the same
			/// category and part class replaces the first. The keys come from the arguments, and
			/// tag.category is not compared with them.
			/// </summary>
			public void addTag(long category, int partClassId, CTagInfo tag)
			{
				if (category == -1)
					throw new System.ArgumentException("category is invalid");

				if (tag == null)
					throw new System.ArgumentException("tag is null");

				Dictionary<int, CTagInfo> parts = null;
                if (!m_tags.TryGetValue(category, out parts) || parts == null)
                {
                    parts = new Dictionary<int, CTagInfo>();
                    m_tags[category] = parts;
                }

                parts[partClassId] = tag;
				GC.KeepAlive(this);
			}
			#endregion

			protected Dictionary<long, Dictionary<int, CTagInfo>> m_tags;
		}

		#endregion

		#region Other methods

		/// <summary>
		/// Returns a fixed list of part-class ids for each category, in the order the ids become
		/// children in the dialog. Categories without a case here get an empty list, including some
		/// that have a tag category in getTagCategory. The same id can appear under several
		/// categories, as 604 does.
		/// </summary>
		private static List<int> getPartClasses(long category)
		{
			List<int> partKeys = null;

			partKeys = new List<int>();

			// Casting to int lets the cases be written as BuiltInCategory values.
			switch ((int) category)
			{
				case (int) BuiltInCategory.OST_CableTrayFitting:
					partKeys.Add(702);
					partKeys.Add(707);
					partKeys.Add(703);
					partKeys.Add(704);
					partKeys.Add(705);
					break;
				case (int) BuiltInCategory.OST_CommunicationDevices:
					partKeys.Add(605);
					partKeys.Add(604);
					partKeys.Add(606);
					partKeys.Add(603);
					partKeys.Add(602);
					partKeys.Add(12);
					break;
				case (int) BuiltInCategory.OST_DataDevices:
					partKeys.Add(653);
					partKeys.Add(651);
					partKeys.Add(654);
					partKeys.Add(652);
					partKeys.Add(650);
					partKeys.Add(604);
					partKeys.Add(609);
					partKeys.Add(603);
					partKeys.Add(602);
					break;
				case (int) BuiltInCategory.OST_DuctCurves:
					partKeys.Add(1);
					partKeys.Add(2);
					break;
				case (int) BuiltInCategory.OST_DuctFitting:
					partKeys.Add(102);
					partKeys.Add(105);
					partKeys.Add(104);
					partKeys.Add(111);
					partKeys.Add(108);
					partKeys.Add(106);
					partKeys.Add(109);
					partKeys.Add(103);
					partKeys.Add(107);
					partKeys.Add(110);
					partKeys.Add(130);
					break;
				case (int) BuiltInCategory.OST_DuctTerminal:
					partKeys.Add(201);
					partKeys.Add(202);
					partKeys.Add(207);
					partKeys.Add(208);
					break;
				case (int) BuiltInCategory.OST_DuctAccessory:
					partKeys.Add(203);
					partKeys.Add(204);
					partKeys.Add(205);
					partKeys.Add(206);
					partKeys.Add(211);
					break;
				case (int) BuiltInCategory.OST_ElectricalEquipment:
					partKeys.Add(506);
					partKeys.Add(508);
					partKeys.Add(507);
					partKeys.Add(601);
					partKeys.Add(650);
					partKeys.Add(651);
					partKeys.Add(654);
					break;
				case (int) BuiltInCategory.OST_ElectricalFixtures:
					partKeys.Add(501);
					partKeys.Add(506);
					partKeys.Add(505);
					partKeys.Add(502);
					partKeys.Add(503);
					partKeys.Add(507);
					partKeys.Add(509);
					partKeys.Add(602);
					partKeys.Add(12);
					partKeys.Add(510);
					break;
				case (int) BuiltInCategory.OST_FireAlarmDevices:
					partKeys.Add(604);
					partKeys.Add(607);
					partKeys.Add(602);
					partKeys.Add(609);
					break;
				case (int) BuiltInCategory.OST_GenericModel:
					partKeys.Add(2);
					partKeys.Add(3);
					partKeys.Add(1);
					break;
				case (int) BuiltInCategory.OST_LightingDevices:
					partKeys.Add(503);
					partKeys.Add(507);
					partKeys.Add(653);
					partKeys.Add(651);
					partKeys.Add(652);
					partKeys.Add(654);
					break;
				case (int) BuiltInCategory.OST_LightingFixtures:
					partKeys.Add(504);
					break;
				case (int) BuiltInCategory.OST_MechanicalEquipment:
					partKeys.Add(210);
					partKeys.Add(316);
					partKeys.Add(314);
					partKeys.Add(301);
					partKeys.Add(302);
					partKeys.Add(315);
					partKeys.Add(308);
					partKeys.Add(401);
					partKeys.Add(402);
					partKeys.Add(421);
					partKeys.Add(319);
					partKeys.Add(11);
					partKeys.Add(751);
					partKeys.Add(317);
					partKeys.Add(330);
					partKeys.Add(2);
					partKeys.Add(3);
					partKeys.Add(753);
					break;
				case (int) BuiltInCategory.OST_PipeAccessory:
					partKeys.Add(352);
					partKeys.Add(303);
					partKeys.Add(1302);
					partKeys.Add(305);
					partKeys.Add(304);
					partKeys.Add(306);
					partKeys.Add(320);
					partKeys.Add(307);
					partKeys.Add(422);
					partKeys.Add(318);
					partKeys.Add(1300);
					partKeys.Add(1303);
					break;
				case (int) BuiltInCategory.OST_PipeFitting:
					partKeys.Add(322);
					partKeys.Add(325);
					partKeys.Add(324);
					partKeys.Add(323);
					partKeys.Add(328);
					partKeys.Add(326);
					partKeys.Add(327);
					partKeys.Add(362);
					partKeys.Add(365);
					partKeys.Add(364);
					partKeys.Add(368);
					partKeys.Add(366);
					partKeys.Add(363);
					partKeys.Add(367);
					partKeys.Add(370);
					break;
				case (int) BuiltInCategory.OST_PlumbingFixtures:
					partKeys.Add(351);
					partKeys.Add(309);
					partKeys.Add(1301);
					partKeys.Add(353);
					break;
				case (int) BuiltInCategory.OST_SecurityDevices:
					partKeys.Add(604);
					partKeys.Add(608);
					partKeys.Add(602);
					partKeys.Add(609);
					break;
				case (int) BuiltInCategory.OST_Sprinklers:
					partKeys.Add(310);
					break;
				case (int) BuiltInCategory.OST_TelephoneDevices:
					partKeys.Add(604);
					partKeys.Add(603);
					partKeys.Add(602);
					partKeys.Add(609);
					break;
			}

			return partKeys;
		}


		/// <summary>
		/// Lists every tag type loaded in the document under the tag category that belongs to the
		/// element category. Types without a family name or type name are skipped. A category
		/// without a tag category yields an empty list.
		/// </summary>
		private static List<CTagType> getAvailableTags(Document rdoc, long category)
		{
			if (rdoc == null)
				throw new ArgumentException("rdoc is null");

			List<CTagType> result = new List<CTagType>();

			long tagCategory = getTagCategory(category);
			if (tagCategory == -1)
				return result;

			// The tag category id is cast back to BuiltInCategory so the types can be queried by
			// category.
			List<FamilySymbol> tagTypes = ElementIterGeneric.ElementTypes<FamilySymbol>(rdoc, (BuiltInCategory) tagCategory);
			if ((tagTypes != null) && (tagTypes.Count > 0))
			{
				foreach (FamilySymbol tagType in tagTypes)
				{
					if (tagType == null)
						continue;

					if (String.IsNullOrEmpty(tagType.Family.Name))
						continue;

					if (String.IsNullOrEmpty(tagType.Name))
						continue;

					result.Add(new CTagType(tagType.Family.Name, tagType.Name));
				}
			}

			return result;
		}


		/// <summary>
		/// Returns true when the list holds a tag equal by family and type name. A null list gives
		/// false, and null entries are skipped because CTagType.isEqual throws on null.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool isTagAvailable(CTagType tag, IList<CTagType> tagsAvailable)
		{
			if (tag == null)
				throw new ArgumentException("tag is null");

			if (tagsAvailable == null)
				return false;

			foreach (CTagType cur in tagsAvailable)
			{
				if (cur == null)
					continue;

				if (CTagType.isEqual(tag, cur))
					return true;
			}

			return false;
		}


		/// <summary>
		/// Deletes the named family type, and its family as well when the family has no symbols
		/// left, inside one transaction. Returns false when the type or its family is not found or
		/// when any step throws; in that case disposing the uncommitted transaction rolls it back.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool unloadFamilyType(Document rdoc, String familyName, String typeName)
		{
			if (rdoc == null)
				throw new ArgumentException("rdoc is null");

			if (String.IsNullOrEmpty(familyName))
				throw new ArgumentException("familyName is invalid");

			if (String.IsNullOrEmpty(typeName))
				throw new ArgumentException("typeName is invalid");

			FamilySymbol familyType = ElementIter.FamilySymbol(rdoc, familyName, typeName);
			if (familyType == null)
				return false;

			Family family = familyType.Family;
			if (family == null)
				return false;

			try
			{
				using (Transaction transaction = new Transaction(rdoc, CRevString.localStr(42310, "Unload tag type")))
				{
					transaction.Start();

					rdoc.Delete(familyType.Id);
					// This runs after the type has been deleted, in the same transaction.
					if (!FamilyExtension.HasSymbols(family))
						rdoc.Delete(family.Id);

					transaction.Commit();
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true at once when the application already has an open document for the family.
		/// Otherwise it edits the family, saves it to the temp folder, closes the editing document
		/// and opens the saved file as the active document. Returns false when the family is
		/// missing, editing yields no document or opening fails. setObjects must have been called
		/// first.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private static bool openFamilyInEditor(Document rdoc, String familyName)
		{
			if (rdoc == null)
				throw new ArgumentException("rdoc is null");

			if (String.IsNullOrEmpty(familyName))
				throw new ArgumentException("familyName is invalid");

			if (sm_UIApp == null)
				throw new InvalidOperationException("UIApplication object is not available.");

			Family family = ElementIter.Family(rdoc, familyName);
			if (family == null)
				return false;

			Document familyDoc = CRevFamilyDocument.findDocumentFromApp(sm_UIApp, family);
			if (familyDoc == null)
			{
				// Exception reporting is switched off around EditFamily and then restored to its
				// previous value.
				bool old_reportExceptions = BelviLixforRevit.instance.reportExceptions;
				BelviLixforRevit.instance.reportExceptions = false;

				familyDoc = rdoc.EditFamily(family);

				BelviLixforRevit.instance.reportExceptions = old_reportExceptions;
			}
			else
				return true;

			if (familyDoc == null)
				return false;

			// For example, family "Pipe Tag" is saved as "Pipe Tag.rfa" in the temp folder, and an
			// earlier file of that name is overwritten.
			String tempFileName = familyName + ".rfa";
			String filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tempFileName);

			SaveAsOptions options = new SaveAsOptions();
			options.OverwriteExistingFile = true;
			familyDoc.SaveAs(filePath, options);

			// The editing document is closed without saving again because the copy on disk has
			// just been written. The saved file is what gets activated below.
			familyDoc.Close(false);
			familyDoc.Dispose();
			familyDoc = null;

			try
			{
				sm_UIApp.OpenAndActivateDocument(filePath);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets the UI application the tool opens families through; null clears it.
		/// </summary>
		public static void setObjects(UIApplication uiApp)
		{
			sm_UIApp = uiApp;
		}

		/// <summary>
		/// Releases the tag tool's state of a document that is closing.
		/// </summary>
		public static void closeDocument(Document rdoc)
		{
			// Removing a document that has no cached configuration does nothing. The next
			// getConfig call for the same document reads the configuration again.
			sm_configs.Remove(rdoc);
			CDialog2.closeDocument(rdoc);
		}

		/// <summary>
		/// Shows the tag dialog with each taggable category of the document, its part classes
		/// under it, the tag types loaded for it and the tags the document's configuration
		/// holds. OK stores the chosen tags as the document's configuration.
		/// </summary>
		public static void editConfiguration(Document rdoc)
		{
			if (rdoc == null)
				throw new ArgumentException("rdoc is null");

			// The configuration is read before the items are built so that each item starts with
			// its configured tag.
			CTagConfig config = getConfig(rdoc);
			List<CTaggableItem> items = new List<CTaggableItem>();
			foreach (Category category in rdoc.Settings.Categories)
			{
				long categoryId = ElemId.GetValue(category.Id);
				long tagCategory = getTagCategory(categoryId);
				if (tagCategory == -1)
					continue;

				List<CTagType> tagsAvailable = getAvailableTags(rdoc, categoryId);
				// Category items own the available-tag list, while part classes get null and
				// inherit the list through getTagsAvailable. A configured tag whose type is no
				// longer loaded starts as null. Category-wide tags are looked up under part class
				// -1.
				CCategory item = new CCategory(category.Name, null, null, tagCategory, tagsAvailable, getConfiguredTag(config, categoryId, -1, tagsAvailable), category.Id);
				// Each part class is created with the category item as its parent, which its
				// matchesToElement needs, and then added to the category's children.
				foreach (int partClassId in getPartClasses(categoryId))
					item.addChild(new CPartClass("Part class " + partClassId, item, null, tagCategory, null, getConfiguredTag(config, categoryId, partClassId, tagsAvailable), partClassId));
				items.Add(item);
			}
			// Sorted by display name under the current culture, so the items reach the dialog in
			// name order.
			items.Sort((o1, o2) => String.Compare(o1.name, o2.name, StringComparison.CurrentCulture));

			using (CDialog2 dlg = new CDialog2(rdoc, items))
			{
				// Any result other than OK leaves the configuration untouched. The dialog is
				// disposed before the configuration is rewritten.
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
			}

			// The configuration is rebuilt from scratch, so an item whose tag is null at this
			// point leaves no entry. This includes a tag dropped above because its type was not
			// loaded.
			config.clear();
			foreach (CTaggableItem item in items)
			{
				// Every top-level item was built as a CCategory and every child as a CPartClass,
				// so these casts hold.
				long categoryId = ElemId.GetValue(((CCategory) item).id);
				if (item.tag != null)
					config.addTag(categoryId, -1, new CTagInfo(categoryId, -1, item.tag.familyName, item.tag.name));

				foreach (CPartClass partClass in item.children)
				{
					if (partClass.tag != null)
						config.addTag(categoryId, partClass.id, new CTagInfo(categoryId, partClass.id, partClass.tag.familyName, partClass.tag.name));
				}
			}
			config.save(rdoc);
		}

		/// <summary>
		/// The tag the configuration holds for exactly this category and part class, when its
		/// type is among the loaded ones; else null.
		/// </summary>
		private static CTagType getConfiguredTag(CTagConfig config, long category, int partClassId, IList<CTagType> tagsAvailable)
		{
			// Uses the exact lookup rather than findEffectiveTag, so a part class without its own
			// entry shows no tag instead of the category's tag.
			CTagInfo tagInfo = config.findTag(category, partClassId);
			if (tagInfo == null)
				return null;

			CTagType tag = new CTagType(tagInfo.tagFamily, tagInfo.tagType);
			return isTagAvailable(tag, tagsAvailable) ? tag : null;
		}

		/// <summary>
		/// The document's tag configuration, read when first asked for and kept until the
		/// document closes.
		/// </summary>
		private static CTagConfig getConfig(Document rdoc)
		{
			CTagConfig config = null;
			// The cache is keyed by the Document object. A configuration is loaded only on the
			// first request for a document, and later calls return the cached object that
			// editConfiguration updates in place.
			if (!sm_configs.TryGetValue(rdoc, out config))
			{
				config = new CTagConfig();
				config.load(rdoc);
				sm_configs[rdoc] = config;
			}
			return config;
		}

		/// <summary>
		/// The preview image of the named tag type of the tag category, or null when the
		/// document has no such type.
		/// </summary>
		private static System.Drawing.Image getPreviewImage(Document rdoc, long tagCategory, String tagFamily, String tagName)
		{
			// Names are compared with ==, which is ordinal and case-sensitive, unlike the culture
			// comparison in CTagType.isEqual. The first match wins, and a 128 by 128 preview is
			// requested.
			foreach (FamilySymbol tagType in ElementIterGeneric.ElementTypes<FamilySymbol>(rdoc, (BuiltInCategory) tagCategory))
			{
				if (tagType.Family.Name == tagFamily && tagType.Name == tagName)
					return tagType.GetPreviewImage(new System.Drawing.Size(128, 128));
			}
			return null;
		}

		/// <summary>
		/// The tag category that tags elements of the category, or -1 when it has none.
		/// </summary>
		private static long getTagCategory(long category)
		{
			// Some categories here, such as OST_CableTray and OST_Wire, have no case in
			// getPartClasses. They still appear in the dialog, but with no part-class children.
			switch ((int) category)
			{
				case (int) BuiltInCategory.OST_CableTray: return (long) BuiltInCategory.OST_CableTrayTags;
				case (int) BuiltInCategory.OST_CableTrayFitting: return (long) BuiltInCategory.OST_CableTrayFittingTags;
				case (int) BuiltInCategory.OST_CommunicationDevices: return (long) BuiltInCategory.OST_CommunicationDeviceTags;
				case (int) BuiltInCategory.OST_Conduit: return (long) BuiltInCategory.OST_ConduitTags;
				case (int) BuiltInCategory.OST_ConduitFitting: return (long) BuiltInCategory.OST_ConduitFittingTags;
				case (int) BuiltInCategory.OST_DataDevices: return (long) BuiltInCategory.OST_DataDeviceTags;
				case (int) BuiltInCategory.OST_DuctCurves: return (long) BuiltInCategory.OST_DuctTags;
				case (int) BuiltInCategory.OST_DuctFitting: return (long) BuiltInCategory.OST_DuctFittingTags;
				case (int) BuiltInCategory.OST_DuctTerminal: return (long) BuiltInCategory.OST_DuctTerminalTags;
				case (int) BuiltInCategory.OST_DuctAccessory: return (long) BuiltInCategory.OST_DuctAccessoryTags;
				case (int) BuiltInCategory.OST_ElectricalEquipment: return (long) BuiltInCategory.OST_ElectricalEquipmentTags;
				case (int) BuiltInCategory.OST_ElectricalFixtures: return (long) BuiltInCategory.OST_ElectricalFixtureTags;
				case (int) BuiltInCategory.OST_FireAlarmDevices: return (long) BuiltInCategory.OST_FireAlarmDeviceTags;
				case (int) BuiltInCategory.OST_FlexDuctCurves: return (long) BuiltInCategory.OST_FlexDuctTags;
				case (int) BuiltInCategory.OST_FlexPipeCurves: return (long) BuiltInCategory.OST_FlexPipeTags;
				case (int) BuiltInCategory.OST_GenericModel: return (long) BuiltInCategory.OST_GenericModelTags;
				case (int) BuiltInCategory.OST_LightingDevices: return (long) BuiltInCategory.OST_LightingDeviceTags;
				case (int) BuiltInCategory.OST_LightingFixtures: return (long) BuiltInCategory.OST_LightingFixtureTags;
				case (int) BuiltInCategory.OST_MechanicalEquipment: return (long) BuiltInCategory.OST_MechanicalEquipmentTags;
				case (int) BuiltInCategory.OST_NurseCallDevices: return (long) BuiltInCategory.OST_NurseCallDeviceTags;
				case (int) BuiltInCategory.OST_PipeAccessory: return (long) BuiltInCategory.OST_PipeAccessoryTags;
				case (int) BuiltInCategory.OST_PipeCurves: return (long) BuiltInCategory.OST_PipeTags;
				case (int) BuiltInCategory.OST_PipeFitting: return (long) BuiltInCategory.OST_PipeFittingTags;
				case (int) BuiltInCategory.OST_PlumbingFixtures: return (long) BuiltInCategory.OST_PlumbingFixtureTags;
				case (int) BuiltInCategory.OST_SecurityDevices: return (long) BuiltInCategory.OST_SecurityDeviceTags;
				case (int) BuiltInCategory.OST_Sprinklers: return (long) BuiltInCategory.OST_SprinklerTags;
				case (int) BuiltInCategory.OST_TelephoneDevices: return (long) BuiltInCategory.OST_TelephoneDeviceTags;
				case (int) BuiltInCategory.OST_Wire: return (long) BuiltInCategory.OST_WireTags;
			}
			// -1 is the "no tag category" value that every caller checks for.
			return -1;
		}

		/// <summary>
		/// The BelviLix part class of an element, from its part type parameter on the instance or
		/// else its type; -1 when neither has one.
		/// </summary>
		private static int getElementPartClass(Element element)
		{
			int partClass = -1;
			// The instance's parameter takes precedence, and the type is consulted only when the
			// instance has none.
			if (Welvidor.RevitCommonUtils.CElementParameters.tryGetValue<int>(element, Welvidor.RevitCommonUtils.CSharedParamId.PartClassId, ref partClass))
				return partClass;
			// When no type element is found, type is null and the type lookup is skipped.
			Element type = element.Document.GetElement(element.GetTypeId());
			if (type != null && Welvidor.RevitCommonUtils.CElementParameters.tryGetValue<int>(type, Welvidor.RevitCommonUtils.CSharedParamId.PartClassId, ref partClass))
				return partClass;
			return -1;
		}

		/// <summary>
		/// Set by setObjects. openFamilyInEditor throws InvalidOperationException while this is
		/// null.
		/// </summary>
		private static UIApplication sm_UIApp;

		// The tag configuration read for each open document.
		private static readonly Dictionary<Document, CTagConfig> sm_configs = new Dictionary<Document, CTagConfig>();

		#endregion
	}
}
