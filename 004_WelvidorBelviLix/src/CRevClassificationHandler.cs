using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.GUI.Dialogs;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Classification codes from the dataset's active classification. The dataset named in Project
    /// Information keeps it in SystemClassification.txt of its folder under the data folder's Design
    /// folder: a line a code, tab-separated, the system classification it is for (as Revit names
    /// it, e.g. SupplyAir), then the classification, class, code, type and abbreviation; a line
    /// starting with # is a comment.
    /// </summary>
    public static class CRevClassificationHandler
    {
        public enum AdditionalErrorCodes
        {
            NoAdditionalCodes,
            ErrorNoClassifications
        }

        /// <summary>
        /// Lets the user pick a code for the system classifications, starting at the given one. False
        /// when the user cancels, or, with ErrorNoClassifications, when the active classification has
        /// no code for them.
        /// </summary>
        public static bool selectSystemClassification(CRevDocument document, List<int> systemClassifications, ref string classification, ref string classCode,
            ref string code, ref string type, ref string abbreviation, out AdditionalErrorCodes error)
        {
            List<string[]> codes = systemClassificationCodes(document, systemClassifications);
            error = codes.Count == 0 ? AdditionalErrorCodes.ErrorNoClassifications : AdditionalErrorCodes.NoAdditionalCodes;
            if (codes.Count == 0)
            {
                return false;
            }
            string[] current = { classification, classCode, code, type, abbreviation };
            string[] picked;
            using (CRevClassificationDlg dialog = new CRevClassificationDlg(codes, codes.FirstOrDefault(c => c.SequenceEqual(current))))
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || dialog.selected == null)
                {
                    return false;
                }
                picked = dialog.selected;
            }
            classification = picked[0];
            classCode = picked[1];
            code = picked[2];
            type = picked[3];
            abbreviation = picked[4];
            return true;
        }

        /// <summary>
        /// The codes of the active classification for any of the system classifications: the
        /// classification, class, code, type and abbreviation of each. None when the project names no
        /// dataset or the dataset has no active classification.
        /// </summary>
        public static List<string[]> systemClassificationCodes(CRevDocument document, List<int> systemClassifications)
        {
            string dataset = "";
            string file = null;
            if (document.document.ProjectInformation != null
                && CElementParameters.tryGetValue(document.document.ProjectInformation, CSharedParamId.PROJECT_DATASET, ref dataset) && !String.IsNullOrEmpty(dataset))
            {
                file = Path.Combine(CMrvAppSettings.read(CMrvAppSettings.Text.DataFolder), "Design", dataset, "SystemClassification.txt");
            }
            if (file == null || !File.Exists(file))
            {
                return new List<string[]>();
            }
            List<string> wanted = systemClassifications.Select(c => ((MEPSystemClassification)c).ToString()).ToList();
            return File.ReadAllLines(file).Where(l => !l.StartsWith("#")).Select(l => l.Split('\t'))
                .Where(f => f.Length == 6 && wanted.Contains(f[0].Trim())).Select(f => f.Skip(1).Select(v => v.Trim()).ToArray()).ToList();
        }
    }
}
