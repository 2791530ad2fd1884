using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
	internal static partial class CRevTagTool
	{
		/// <summary>
		/// The tag dialog: a tree of the categories and their part classes for each discipline,
		/// the tag types of the selected item with its tag checked, the type's preview, and
		/// buttons that unload the type or open its family for editing. An item whose tag is set
		/// shows in bold.
		/// </summary>
		internal partial class CDialog2 : Form
		{
			#region Construction and destruction

			public CDialog2(Autodesk.Revit.DB.Document document, IList<CTaggableItem> items)
			{
				m_document = document;
				Text = "Tag Tool";
				FormBorderStyle = FormBorderStyle.FixedDialog;
				MaximizeBox = false;
				MinimizeBox = false;
				StartPosition = FormStartPosition.CenterScreen;
				ClientSize = new Size(560, 420);

				m_tabDisciplines = new TabControl { Location = new Point(12, 12), Size = new Size(300, 360) };
				foreach (Discipline discipline in Enum.GetValues(typeof(Discipline)))
				{
					CDiscipline disciplineItems = new CDiscipline((int) discipline, null);
					foreach (CTaggableItem item in items)
					{
						if (isDisciplineCategory(ElemId.GetValue(((CCategory) item).id), discipline))
							disciplineItems.addItem(item);
					}
					m_tabDisciplines.TabPages.Add(createCatTreePage(disciplineItems));
				}
				m_tabDisciplines.SelectedIndexChanged += (sender, e) => disciplineSelected();

				m_lblTags = new Label { Text = "Tag types", AutoSize = true, Location = new Point(324, 14) };
				m_lbxTags = new TagListBox { Location = new Point(324, 34), Size = new Size(224, 150), CheckOnClick = true, DisplayMember = "fullName" };
				m_lbxTags.ItemCheck += lbxTagsItemCheck;
				m_lbxTags.SelectedIndexChanged += lbxTagsSelectedIndexChanged;
				m_picTag = new PictureBox { Location = new Point(324, 192), Size = new Size(224, 142), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
				m_btnUnloadTag = new Button { Text = "Unload", Location = new Point(324, 346), Size = new Size(80, 26), Enabled = false };
				m_btnUnloadTag.Click += btnUnloadTagClick;
				m_btnEditTag = new Button { Text = "Edit", Location = new Point(412, 346), Size = new Size(80, 26), Enabled = false };
				m_btnEditTag.Click += btnEditTagClick;
				m_btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(380, 384), Size = new Size(80, 26) };
				m_btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(468, 384), Size = new Size(80, 26) };

				Controls.AddRange(new Control[] { m_tabDisciplines, m_lblTags, m_lbxTags, m_picTag, m_btnUnloadTag, m_btnEditTag, m_btnOK, m_btnCancel });
				AcceptButton = m_btnOK;
				CancelButton = m_btnCancel;
			}
			#endregion

			#region Properties

			protected Autodesk.Revit.DB.Document document
			{
				get
				{
					return m_document;
				}
			}
			#endregion

			#region Other methods

			/// <summary>
			/// Forgets the recent choices of a document that is closing.
			/// </summary>
			internal static void closeDocument(Autodesk.Revit.DB.Document document)
			{
				sm_catTreeViewRecent.Remove(document);
			}

			/// <summary>
			/// Selects again the discipline and, in each tree, the item chosen when the dialog was
			/// last shown for the document.
			/// </summary>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				Discipline current = getCurrentDiscipline();
				foreach (TabPage page in m_tabDisciplines.TabPages)
				{
					TreeView trvCats = (TreeView) page.Controls[0];
					trvCats.SelectedNode = findCatTreeNode(trvCats.Nodes, getCurrentItem((Discipline) trvCats.Tag));
					if ((Discipline) trvCats.Tag == current)
						m_tabDisciplines.SelectedTab = page;
				}
				disciplineSelected();
			}

			/// <summary>
			/// Stops a pending preview and lets go of the shown image.
			/// </summary>
			protected override void OnFormClosed(FormClosedEventArgs e)
			{
				setTagPreview(null);
				base.OnFormClosed(e);
			}

			private TabPage createCatTreePage(CDiscipline discipline)
			{
				TreeView trvCats = new TreeView { Dock = DockStyle.Fill, HideSelection = false, Tag = (Discipline) discipline.id };
				foreach (CTaggableItem item in discipline.items)
					trvCats.Nodes.Add(createCatTreeNode(item));
				trvCats.AfterSelect += (sender, e) => handleCatTreeNodeSelected(trvCats, e.Node);

				TabPage page = new TabPage(((Discipline) discipline.id).ToString());
				page.Controls.Add(trvCats);
				return page;
			}

			private static TreeNode createCatTreeNode(CTaggableItem item)
			{
				TreeNode node = new TreeNode(item.name) { Tag = item };
				foreach (CTaggableItem child in item.children)
					node.Nodes.Add(createCatTreeNode(child));
				return node;
			}

			/// <summary>
			/// The node of the item, which may come from an earlier showing of the dialog; null
			/// when the tree has none.
			/// </summary>
			private static TreeNode findCatTreeNode(TreeNodeCollection nodes, CTaggableItem item)
			{
				foreach (TreeNode node in nodes)
				{
					if (areEqualItems(node.Tag as CTaggableItem, item))
						return node;

					TreeNode found = findCatTreeNode(node.Nodes, item);
					if (found != null)
						return found;
				}
				return null;
			}

			/// <summary>
			/// Remembers the shown discipline, refreshes its tree's bold items, which another tree
			/// may have changed, and lists the tags of its selected item.
			/// </summary>
			private void disciplineSelected()
			{
				TreeView trvCats = (TreeView) m_tabDisciplines.SelectedTab.Controls[0];
				setCurrentDiscipline((Discipline) trvCats.Tag);
				foreach (TreeNode node in trvCats.Nodes)
					updateCatTreeNode(node);
				handleCatTreeNodeSelected(trvCats, trvCats.SelectedNode);
			}

			/// <summary>
			/// Checking a tag makes it the listed item's tag; unchecking its tag leaves the item
			/// with none.
			/// </summary>
			private void lbxTagsItemCheck(object sender, ItemCheckEventArgs e)
			{
				TreeNode node = m_lbxTags.Tag as TreeNode;
				CTaggableItem item = (node != null) ? node.Tag as CTaggableItem : null;
				CTagType tagType = m_lbxTags.Items[e.Index] as CTagType;
				if (item == null || tagType == null)
					return;

				if (e.NewValue == CheckState.Checked)
					item.tag = tagType;
				else if (item.tag != null && CTagType.isEqual(item.tag, tagType))
					item.tag = null;
				updateCatTreeNode(node);
			}

			private void lbxTagsSelectedIndexChanged(object sender, EventArgs e)
			{
				TreeNode node = m_lbxTags.Tag as TreeNode;
				CTaggableItem item = (node != null) ? node.Tag as CTaggableItem : null;
				CTagType tagType = m_lbxTags.SelectedItem as CTagType;
				m_btnUnloadTag.Enabled = tagType != null;
				m_btnEditTag.Enabled = tagType != null;
				setTagPreview((item == null || tagType == null) ? null : new TagPreview(item.tagCategory, tagType.familyName, tagType.name));
			}

			/// <summary>
			/// Unloads the selected tag type; the category and its part classes then offer the
			/// types left and lose it as their tag.
			/// </summary>
			private void btnUnloadTagClick(object sender, EventArgs e)
			{
				TreeNode node = m_lbxTags.Tag as TreeNode;
				CTagType tagType = m_lbxTags.SelectedItem as CTagType;
				if (node == null || tagType == null)
					return;

				if (!unloadFamilyType(document, tagType.familyName, tagType.name))
					return;

				TreeNode root = node;
				while (root.Parent != null)
					root = root.Parent;
				CCategory category = (CCategory) root.Tag;
				category.tagsAvailable = getAvailableTags(document, ElemId.GetValue(category.id));
				foreach (CTaggableItem child in category.children)
				{
					if (child.tag != null && !isTagAvailable(child.tag, category.tagsAvailable))
						child.tag = null;
				}
				updateCatTreeNode(root);
				handleCatTreeNodeSelected(node.TreeView, node);
			}

			private void btnEditTagClick(object sender, EventArgs e)
			{
				CTagType tagType = m_lbxTags.SelectedItem as CTagType;
				if (tagType != null)
					openFamilyInEditor(document, tagType.familyName);
			}
			#endregion

			// Bold marks an item with a tag in the trees.
			protected static readonly Font sm_fontBold = new Font(Control.DefaultFont, FontStyle.Bold);

			// The discipline and items last chosen, per open document.
			protected static readonly Dictionary<Autodesk.Revit.DB.Document, CatTreeViewRecent> sm_catTreeViewRecent = new Dictionary<Autodesk.Revit.DB.Document, CatTreeViewRecent>();

			private readonly Autodesk.Revit.DB.Document m_document;
			private readonly TabControl m_tabDisciplines;
			private readonly Label m_lblTags;
			private readonly TagListBox m_lbxTags;
			private readonly PictureBox m_picTag;
			private readonly Button m_btnUnloadTag;
			private readonly Button m_btnEditTag;
			private readonly Button m_btnOK;
			private readonly Button m_btnCancel;
			private TagPreview m_tagPreview;
			private AsyncPreviewTimer m_AsyncPreviewTimer;
		}
	}
}
