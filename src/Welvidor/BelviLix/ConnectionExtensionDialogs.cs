/*
 * Backs a tag-picking dialog made of a category tree whose nodes carry taggable items, a checked
 * list of the tags available for the selected item, and a picture box that previews a tag.
 * Selecting a node resets the list and preview and records the node's item as the current one for
 * the tree's discipline. It then fills the list in comparer order and checks the entry that
 * matches the item's own tag. The last discipline, and the last item for each discipline, are
 * remembered per document in the shared sm_catTreeViewRecent map, whose entries are created on
 * first write. Previews load on a one-shot WinForms timer, so the image is fetched in a later tick
 * rather than inside the current event. The same file registers a Revit updater on added
 * IndependentTag elements and holds the command that runs editConfiguration.
 */
using System;
using System.Windows.Forms;

namespace Welvidor.BelviLix {
	internal static partial class CRevTagTool {
		internal partial class CDialog2 : Form {
			/// <summary>
			/// Bolds a node whose item already has a tag and resets the font of every other node to
			/// null, which makes it fall back to the tree's font. It recurses through every
			/// descendant, so one call on a root refreshes the whole subtree.
			/// </summary>
			protected void updateCatTreeNode(TreeNode node) {
				if (node == null) {
					return;
				}
				CRevTagTool.CTaggableItem revCTaggableItem = (node.Tag as CRevTagTool.CTaggableItem);
				CRevTagTool.CTagType revCTagType = null;
				if (revCTaggableItem != null) {
					revCTagType = revCTaggableItem.tag;
				}
				node.NodeFont = (revCTagType != null) ? sm_fontBold : null;
				if (node.Nodes != null) {
					foreach (TreeNode childNode in node.Nodes) {
						this.updateCatTreeNode(childNode);
					}
				}
				System.GC.KeepAlive(this);
			}
			protected void handleCatTreeNodeSelected(TreeView trvCats, TreeNode node) {
				if (trvCats == null) {
					throw new ArgumentException("trvCats is null");
				}
				// Every selection first clears the buttons, preview, list and remembered item, so
				// any early return below leaves an empty list and a null current item for this
				// discipline.
				this.m_btnUnloadTag.Enabled = false;
				this.m_btnEditTag.Enabled = false;
				this.setTagPreview(null);
				this.m_lbxTags.Items.Clear();
				this.m_lbxTags.Tag = (null);
				// The tree's Tag must hold a boxed Discipline; any other value makes this cast
				// throw.
				this.setCurrentItem((CRevTagTool.CDialog2.Discipline)trvCats.Tag, null);
				if (node == null) {
					return;
				}
				CRevTagTool.CTaggableItem revCTaggableItem = (node.Tag as CRevTagTool.CTaggableItem);
				if (revCTaggableItem == null) {
					return;
				}
				this.setCurrentItem((CRevTagTool.CDialog2.Discipline)trvCats.Tag, revCTaggableItem);
				// The list's Tag points back to the node whose tags it shows, and it stays null
				// when the node carries no taggable item.
				this.m_lbxTags.Tag = (node);
				System.Collections.Generic.IList<CRevTagTool.CTagType> ilistRevCTagType = revCTaggableItem.getTagsAvailable();
				if ((ilistRevCTagType == null) || (ilistRevCTagType.Count <= 0)) {
					return;
				}
				// An item with no tag is matched against an empty string instead of null.
				string text = (revCTaggableItem.tag != null) ? revCTaggableItem.tag.fullName : null;
				if (text == null) {
					text = string.Empty;
				}
				// SortedList.Add throws when two available tags share a fullName, or when the
				// comparer rates two names as equal.
				System.Collections.Generic.SortedList<string, CRevTagTool.CTagType> sortedlistStringCRevCTagType2 = new System.Collections.Generic.SortedList<string, CRevTagTool.CTagType>(ilistRevCTagType.Count, new Welvidor.WPFAPI.Utils.NaturalStringOrderComparer());
				foreach (CRevTagTool.CTagType availableTag in ilistRevCTagType) {
					if (availableTag == null) {
						continue;
					}
					sortedlistStringCRevCTagType2.Add(availableTag.fullName, availableTag);
				}
				CRevTagTool.CTagType selectedTag = null;
				foreach (CRevTagTool.CTagType sortedTag in sortedlistStringCRevCTagType2.Values) {
					if (sortedTag == null) {
						continue;
					}
					// A current-culture match is added as checked and is selected after the loop;
					// if several entries match, the last one ends up selected.
					bool isCurrent = string.Compare(sortedTag.fullName, text, StringComparison.CurrentCulture) == 0;
					this.m_lbxTags.Items.Add(sortedTag, isCurrent);
					if (isCurrent) {
						selectedTag = sortedTag;
					}
				}
				if (selectedTag != null) {
					this.m_lbxTags.SelectedItem = selectedTag;
				}
				System.GC.KeepAlive(this);
			}
			protected void setTagPreview(CRevTagTool.CDialog2.TagPreview tagPreview) {
				// The pending timer is always stopped first. A preview equal to the current one
				// (same category, family and name) then leaves the shown image as it is.
				this.stopAsyncPreviewTimer();
				if ((tagPreview == null) || !CRevTagTool.CDialog2.TagPreview.areSame(tagPreview, this.m_tagPreview)) {
					System.Drawing.Image image = this.m_picTag.Image;
					if (image != null) {
						this.m_picTag.Image = null;
						// The image is detached from the picture box before it is disposed, so the
						// box never holds a disposed image.
						image.Dispose();
					}
					this.m_tagPreview = tagPreview;
					if (this.m_tagPreview != null) {
						this.startAsyncPreviewTimer(this.m_tagPreview.tagCategory, this.m_tagPreview.tagFamily, this.m_tagPreview.tagName);
					}
				}
				System.GC.KeepAlive(this);
			}
			protected void startAsyncPreviewTimer(long category, string tagFamily, string tagName) {
				this.stopAsyncPreviewTimer();
				this.m_AsyncPreviewTimer = new CRevTagTool.CDialog2.AsyncPreviewTimer(this, category, tagFamily, tagName);
				// The interval is the shortest possible, and OnTick stops the timer, so the
				// preview loads once, as soon as the message loop gets to the tick.
				this.m_AsyncPreviewTimer.Interval = (1);
				this.m_AsyncPreviewTimer.Start();
				System.GC.KeepAlive(this);
			}
			protected void stopAsyncPreviewTimer() {
				if (this.m_AsyncPreviewTimer != null) {
					this.m_AsyncPreviewTimer.Stop();
					this.m_AsyncPreviewTimer = null;
				}
			}
			/// <summary>
			/// Null on either side is unequal, and the runtime types must match exactly. A
			/// CCategory compares by id, a CPartClass compares by id and then recursively by
			/// parent, and any other type throws. Example: two CPartClass objects with id 5 whose
			/// parents are categories 3 and 4 are unequal, and a part class with no parent never
			/// equals anything.
			/// </summary>
			protected static bool areEqualItems(CRevTagTool.CTaggableItem o1, CRevTagTool.CTaggableItem o2) {
				if ((o1 == null) || (o2 == null)) {
					return false;
				}
				if (o1.GetType() != o2.GetType()) {
					return false;
				}
				if (o1.GetType() == typeof(CRevTagTool.CCategory)) {
					CRevTagTool.CCategory revCCategory = (CRevTagTool.CCategory)o1;
					CRevTagTool.CCategory revCCategory_ = (CRevTagTool.CCategory)o2;
					if (revCCategory.id != revCCategory_.id) {
						return false;
					}
				}
				else if (o1.GetType() == typeof(CRevTagTool.CPartClass)) {
					CRevTagTool.CPartClass revCPartClass = (CRevTagTool.CPartClass)o1;
					CRevTagTool.CPartClass revCPartClass_ = (CRevTagTool.CPartClass)o2;
					if (revCPartClass.id != revCPartClass_.id) {
						return false;
					}
					if ((revCPartClass.parent == null) || (revCPartClass_.parent == null)) {
						return false;
					}
					if (!areEqualItems(revCPartClass.parent, revCPartClass_.parent)) {
						return false;
					}
				}
				else {
					throw new System.InvalidOperationException("Unsupported CTaggableItem-derived type.");
				}
				return true;
			}
			protected CRevTagTool.CTaggableItem getCurrentItem(CRevTagTool.CDialog2.Discipline discipline) {
				CRevTagTool.CDialog2.CatTreeViewRecent revCDialog2CatTreeViewRecentRecent = null;
				// A missing document entry, a missing discipline key or a stored null all give
				// null.
				if (!sm_catTreeViewRecent.TryGetValue(document, out revCDialog2CatTreeViewRecentRecent) || (revCDialog2CatTreeViewRecentRecent == null)) {
					return null;
				}
				CRevTagTool.CTaggableItem item = null;
				if (!revCDialog2CatTreeViewRecentRecent.items.TryGetValue(discipline, out item) || (item == null)) {
					return null;
				}
				return item;
			}
			protected void setCurrentItem(CRevTagTool.CDialog2.Discipline discipline, CRevTagTool.CTaggableItem item) {
				CRevTagTool.CDialog2.CatTreeViewRecent revCDialog2CatTreeViewRecentRecent;
				revCDialog2CatTreeViewRecentRecent = null;
				// The document's entry is created on first write, and a stored null entry is also
				// replaced. Storing a null item keeps the key, and getCurrentItem treats it as
				// absent.
				if (!sm_catTreeViewRecent.TryGetValue(document, out revCDialog2CatTreeViewRecentRecent) || (revCDialog2CatTreeViewRecentRecent == null)) {
					revCDialog2CatTreeViewRecentRecent = new CRevTagTool.CDialog2.CatTreeViewRecent();
					sm_catTreeViewRecent[document] = (revCDialog2CatTreeViewRecentRecent);
				}
				revCDialog2CatTreeViewRecentRecent.items[discipline] = (item);
				System.GC.KeepAlive(this);
			}
			protected CRevTagTool.CDialog2.Discipline getCurrentDiscipline() {
				CRevTagTool.CDialog2.CatTreeViewRecent revCDialog2CatTreeViewRecentRecent;
				CRevTagTool.CDialog2.Discipline discipline2;
				revCDialog2CatTreeViewRecentRecent = null;
				// A document with no entry reports All, the same default a new CatTreeViewRecent
				// starts with.
				if (!sm_catTreeViewRecent.TryGetValue(document, out revCDialog2CatTreeViewRecentRecent) || (revCDialog2CatTreeViewRecentRecent == null)) {
					System.GC.KeepAlive(this);
					discipline2 = CRevTagTool.CDialog2.Discipline.All;
				}
				else {
					CRevTagTool.CDialog2.Discipline discipline = (revCDialog2CatTreeViewRecentRecent.discipline);
					System.GC.KeepAlive(this);
					discipline2 = discipline;
				}
				return discipline2;
			}
			protected void setCurrentDiscipline(CRevTagTool.CDialog2.Discipline discipline) {
				CRevTagTool.CDialog2.CatTreeViewRecent revCDialog2CatTreeViewRecentRecent;
				revCDialog2CatTreeViewRecentRecent = null;
				if (!sm_catTreeViewRecent.TryGetValue(document, out revCDialog2CatTreeViewRecentRecent) || (revCDialog2CatTreeViewRecentRecent == null)) {
					revCDialog2CatTreeViewRecentRecent = (new CRevTagTool.CDialog2.CatTreeViewRecent());
					sm_catTreeViewRecent[document] = (revCDialog2CatTreeViewRecentRecent);
				}
				revCDialog2CatTreeViewRecentRecent.discipline = (discipline);
				System.GC.KeepAlive(this);
			}
			protected class TagListBox : CheckedListBox {
				public override int ItemHeight
				{
					get {
						return (base.ItemHeight + 2);
					}
				}
				protected override void OnItemCheck(ItemCheckEventArgs e) {
					// Makes the list single-choice. When an item is about to become checked in a
					// list of two or more, every other item is unchecked before the base raises
					// ItemCheck. The nested SetItemChecked calls re-enter here with Unchecked and
					// stop, and unchecking is never blocked, so having no checked item is allowed.
					if (((e != null) && (e.Index >= 0)) && ((e.Index < base.Items.Count) && ((base.Items.Count > 1) && (e.NewValue == CheckState.Checked)))) {
						for (int index = 0; index < base.Items.Count; index++) {
							if (index != e.Index) {
								base.SetItemChecked(index, false);
							}
						}
					}
					base.OnItemCheck(e);
				}
			}
			protected class TagPreview {
				protected long m_tagCategory;
				protected string m_tagFamily;
				protected string m_tagName;
				public TagPreview(long tagCategory, string tagFamily, string tagName) {
					this.m_tagCategory = tagCategory;
					this.m_tagFamily = tagFamily;
					this.m_tagName = tagName;
				}
				public long tagCategory
				{
					get {
						return this.m_tagCategory;
					}
				}
				public string tagFamily
				{
					get {
						return this.m_tagFamily;
					}
				}
				public string tagName
				{
					get {
						return this.m_tagName;
					}
				}
				/// <summary>
				/// Both previews must exist. String.Compare treats two null names as equal, so
				/// previews whose family or name are both null still match.
				/// </summary>
				public static bool areSame(CRevTagTool.CDialog2.TagPreview o1, CRevTagTool.CDialog2.TagPreview o2) {
					bool lv1;
					if ((o1 == null) || (o2 == null)) {
						lv1 = false;
					}
					else if (o1.tagCategory != o2.tagCategory) {
						lv1 = false;
					}
					else if (string.Compare(o1.tagFamily, o2.tagFamily, StringComparison.CurrentCulture) != 0) {
						lv1 = false;
					}
					else if (string.Compare(o1.tagName, o2.tagName, StringComparison.CurrentCulture) != 0) {
						lv1 = false;
					}
					else {
						lv1 = true;
					}
					return lv1;
				}
			}
			protected class AsyncPreviewTimer : Timer {
				protected CRevTagTool.CDialog2 m_dlg;
				protected long m_category;
				protected string m_tagFamily;
				protected string m_tagName;
				public AsyncPreviewTimer(CRevTagTool.CDialog2 dlg, long category, string tagFamily, string tagName) {
					this.m_dlg = dlg;
					this.m_category = category;
					this.m_tagFamily = tagFamily;
					this.m_tagName = tagName;
				}
				protected override void OnTick(EventArgs e) {
					this.Stop();
					// The image is fetched on the UI thread, and setTagPreview disposes it when
					// the preview changes. The base OnTick is not called, so no Tick handlers run.
					this.m_dlg.m_picTag.Image = (CRevTagTool.getPreviewImage(this.m_dlg.document, this.m_category, (this.m_tagFamily), (this.m_tagName)));
					System.GC.KeepAlive(this);
				}
			}
			/// <summary>
			/// Holds per-document memory for the category tree: the last discipline shown, starting
			/// at All, and the last selected item for each discipline.
			/// </summary>
			protected class CatTreeViewRecent {
				protected CRevTagTool.CDialog2.Discipline m_currentDiscipline;
				protected System.Collections.Generic.Dictionary<CRevTagTool.CDialog2.Discipline, CRevTagTool.CTaggableItem> m_currentItems;
				public CatTreeViewRecent() {
					this.m_currentDiscipline = (CRevTagTool.CDialog2.Discipline.All);
					this.m_currentItems = new System.Collections.Generic.Dictionary<CRevTagTool.CDialog2.Discipline,CRevTagTool.CTaggableItem>();
				}
				public CRevTagTool.CDialog2.Discipline discipline
				{
					get {
						CRevTagTool.CDialog2.Discipline lv1 = this.m_currentDiscipline;
						return lv1;
					}
					set {
						this.m_currentDiscipline = value;
					}
				}
				public System.Collections.Generic.Dictionary<CRevTagTool.CDialog2.Discipline,CRevTagTool.CTaggableItem> items
				{
					get {
						System.Collections.Generic.Dictionary<CRevTagTool.CDialog2.Discipline, CRevTagTool.CTaggableItem> lv1 = this.m_currentItems;
						return lv1;
					}
				}
			}
			protected enum Discipline {
				All,
				Ventilation,
				Piping,
				Electrical,
				Other
			}
		}
		internal partial class CUpdater : CRevUpdater {
			public override void registerUpdater() {
				base.registerUpdater();
				this.addTriggers();
			}
			public override string GetUpdaterName() {
				string text = "BelviLix for Revit tag tool updater";
				return text;
			}
			public void addTriggers() {
				// Registers one trigger, for the addition of IndependentTag elements, after the
				// base registration in registerUpdater.
				using (Autodesk.Revit.DB.ElementClassFilter elementClassFilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.IndependentTag))) {
					base.addTrigger(elementClassFilter, CRevUpdater.CRevChangeTypeFlag.Addition);
				}
			}
		}
	}
	[Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.NoCommandData)]
	[Welvidor.BelviLix.Command.CommandIdAttribute(Welvidor.BelviLix.Command.CommandId.TagTool)]
	[ARevDatasetDemandAttribute(false)]
	[ARevIgnoreViewCheckingAttribute(true)]
	[Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
	[Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	public class CExtTagTool : CExtBaseCommand {
		private protected override bool performCommandTasks() {
			// The tag tool is handed the UI application only around editConfiguration and is reset
			// to null afterwards; the command returns true whatever the editing did.
			CRevTagTool.setObjects(this.m_uiApplication);
			CRevTagTool.editConfiguration(this.m_document);
			CRevTagTool.setObjects(null);
			System.GC.KeepAlive(this);
			return true;
		}
	}
}
