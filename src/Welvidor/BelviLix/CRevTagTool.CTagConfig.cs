using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
	internal static partial class CRevTagTool
	{
		private partial class CTagConfig
		{
			#region Other methods

			/// <summary>
			/// Reads the document's configuration from its file beside the document, one tag a
			/// line: category, part class, tag family and tag type, separated by tabs. A document
			/// never saved, or without the file, has an empty configuration.
			/// </summary>
			public void load(Document rdoc)
			{
				clear();
				String path = getFilePath(rdoc);
				if (path == null || !File.Exists(path))
					return;

				foreach (String line in File.ReadAllLines(path))
				{
					String[] fields = line.Split('\t');
					long category = long.Parse(fields[0], CultureInfo.InvariantCulture);
					int partClassId = int.Parse(fields[1], CultureInfo.InvariantCulture);
					addTag(category, partClassId, new CTagInfo(category, partClassId, fields[2], fields[3]));
				}
			}

			/// <summary>
			/// Writes the configuration to the document's file. A document never saved has no
			/// place for it, and keeps it for this session only.
			/// </summary>
			public void save(Document rdoc)
			{
				String path = getFilePath(rdoc);
				if (path == null)
					return;

				List<String> lines = new List<String>();
				foreach (Dictionary<int, CTagInfo> parts in m_tags.Values)
				{
					foreach (CTagInfo tag in parts.Values)
						lines.Add(String.Join("\t", tag.category.ToString(CultureInfo.InvariantCulture), tag.partClassId.ToString(CultureInfo.InvariantCulture), tag.tagFamily, tag.tagType));
				}
				File.WriteAllLines(path, lines);
			}

			/// <summary>
			/// The configuration file of a document: its path with the extension .tags, or null
			/// when the document has never been saved.
			/// </summary>
			private static String getFilePath(Document rdoc)
			{
				if (String.IsNullOrEmpty(rdoc.PathName))
					return null;

				return Path.ChangeExtension(rdoc.PathName, ".tags");
			}
			#endregion
		}
	}
}
