using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The national classification of products: the dataset's active classification lists its items
    /// in the file NationalClassification.xml of the dataset's folder. A product type takes the code
    /// of its item in its local classification code parameter. The codes for system types are in
    /// SystemClassification.txt of the same folder: a line a code, tab-separated, the system
    /// classification it is for (as Revit names it, e.g. SupplyAir), then the classification, class,
    /// code, type and abbreviation; a line starting with # is a comment.
    /// </summary>
    public static class CRevClassificationHandler
    {
        public enum AdditionalErrorCodes
        {
            kNoError,
            kNoActiveClassification,
            ErrorNoClassifications,
            NoAdditionalCodes = kNoError,
            NoActiveClassification = kNoActiveClassification
        }

        /// <summary>
        /// The further properties that a dataset may give a part class beside its classification;
        /// none are kept outside the dataset.
        /// </summary>
        public enum AdditionalPropsId
        {
            kCustomId3,
            AdditionalCommon
        }

        /// <summary>
        /// The file of the active classification of the project's dataset.
        /// </summary>
        public static string classificationFile(CRevDocument rdoc)
        {
            string dataset = string.Empty;
            if (rdoc.document.ProjectInformation != null)
            {
                CElementParameters.tryGetValue<string>(rdoc.document.ProjectInformation, CSharedParamId.PROJECT_DATASET, ref dataset);
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "Datasets", dataset ?? string.Empty, "NationalClassification.xml");
        }

        /// <summary>
        /// The items of the active classification; none when the dataset has no classification file.
        /// </summary>
        public static List<CRevClassification> classifications(CRevDocument rdoc)
        {
            string file = classificationFile(rdoc);
            if (!File.Exists(file))
            {
                return new List<CRevClassification>();
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (List<CRevClassification>)sm_serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Lets the user choose an item of the part class, or of any class with allClasses, starting
        /// from the given one; allowNone offers no classification too. False when the user cancels
        /// or there is nothing to choose from (kNoActiveClassification).
        /// </summary>
        public static bool selectNationalClassification(CRevDocument rdoc, int partClassId, bool allClasses, ref string guid, bool allowNone, out AdditionalErrorCodes additionalErrorCode)
        {
            List<CRevClassification> items = classifications(rdoc).Where(c => allClasses || c.PartClassId == partClassId).ToList();
            additionalErrorCode = items.Count == 0 ? AdditionalErrorCodes.kNoActiveClassification : AdditionalErrorCodes.kNoError;
            if (items.Count == 0)
            {
                return false;
            }
            ClassificationSelectVM vm = new ClassificationSelectVM(items, allowNone, guid);
            if (!showWindow(vm))
            {
                return false;
            }
            guid = vm.SelectedItem?.Attachment?.Guid ?? string.Empty;
            return true;
        }

        /// <summary>
        /// selectNationalClassification, for callers that keep the error code in a variable of theirs.
        /// </summary>
        public static bool selectClassification(CRevDocument rdoc, int partClassId, bool allClasses, ref string guid, bool allowNone, ref AdditionalErrorCodes additionalErrorCode)
        {
            return selectNationalClassification(rdoc, partClassId, allClasses, ref guid, allowNone, out additionalErrorCode);
        }

        /// <summary>
        /// updateClassificationParameters without reporting types that lack the parameters.
        /// </summary>
        public static bool updateClassificationParameters(CRevDocument rdoc, List<FamilySymbol> symbols, int partClassId, string guid, bool overwrite, AdditionalPropsId additionalProps, bool ownTransaction, CRevOperationResult result)
        {
            return updateClassificationParameters(rdoc, symbols, partClassId, guid, overwrite, additionalProps, ownTransaction, result, false);
        }

        /// <summary>
        /// The texts of the item of the guid; false, with the texts as they were, when the dataset
        /// has no such item.
        /// </summary>
        public static bool getClassificationToString(CRevDocument rdoc, int partClassId, string guid, ref string description, ref string program, ref string shortName, ref string unit, ref string classificationGuid)
        {
            CRevClassification item = find(rdoc, guid);
            if (item == null)
            {
                return false;
            }
            description = item.Description;
            program = item.Program;
            shortName = item.ShortName;
            unit = item.Unit;
            classificationGuid = item.Guid;
            return true;
        }

        /// <summary>
        /// Writes the code of the item of the guid to each type; overwrite replaces a code a type
        /// has. A type without the parameter fails, and is reported when reportMissing. Opens its own
        /// transaction when ownTransaction. False when the item is unknown or a type failed.
        /// </summary>
        public static bool updateClassificationParameters(CRevDocument rdoc, List<FamilySymbol> symbols, int partClassId, string guid, bool overwrite, AdditionalPropsId additionalProps, bool ownTransaction, CRevOperationResult result, bool reportMissing)
        {
            CRevClassification item = find(rdoc, guid);
            if (item == null)
            {
                return false;
            }
            bool ok = true;
            using (Transaction t = ownTransaction ? new Transaction(rdoc.document, CRevString.localStr(71240, "National classification")) : null)
            {
                t?.Start();
                foreach (FamilySymbol symbol in symbols.GroupBy(s => s.Id).Select(g => g.First()))
                {
                    string code = string.Empty;
                    using (CElementParameters parameters = new CElementParameters(symbol))
                    {
                        if (!overwrite && parameters.tryGetValue(CSharedParamId.maLocalClassificationCode, ref code) && !string.IsNullOrEmpty(code))
                        {
                            continue;
                        }
                        if (!parameters.setValue(CSharedParamId.maLocalClassificationCode, item.ShortName))
                        {
                            ok = false;
                            if (reportMissing)
                            {
                                result.addResultMessage(CRevString.localStr(71244, "The type has no national classification parameter"), 71244, CRevResultMessage.ResultType.Error, symbol);
                            }
                        }
                    }
                }
                t?.Commit();
            }
            return ok;
        }

        /// <summary>
        /// Lets the user pick a code for the system classifications, starting at the given one. False
        /// when the user cancels, or, with ErrorNoClassifications, when the active classification has
        /// no code for them.
        /// </summary>
        public static bool selectSystemClassification(CRevDocument rdoc, List<int> systemClassifications, ref string classification, ref string classCode,
            ref string code, ref string type, ref string abbreviation, out AdditionalErrorCodes error)
        {
            List<string[]> codes = systemClassificationCodes(rdoc, systemClassifications);
            error = codes.Count == 0 ? AdditionalErrorCodes.ErrorNoClassifications : AdditionalErrorCodes.kNoError;
            if (codes.Count == 0)
            {
                return false;
            }
            // The codes are offered in the classification window, each known by its row.
            string[] current = { classification, classCode, code, type, abbreviation };
            List<CRevClassification> items = codes.Select((c, i) => new CRevClassification { Guid = i.ToString(), Program = c[0], ShortName = c[2], Description = c[3] + " (" + c[4] + ")" }).ToList();
            ClassificationSelectVM vm = new ClassificationSelectVM(items, false, codes.FindIndex(c => c.SequenceEqual(current)).ToString());
            if (!showWindow(vm) || vm.SelectedItem?.Attachment == null)
            {
                return false;
            }
            string[] picked = codes[int.Parse(vm.SelectedItem.Attachment.Guid)];
            classification = picked[0];
            classCode = picked[1];
            code = picked[2];
            type = picked[3];
            abbreviation = picked[4];
            return true;
        }

        /// <summary>
        /// The codes of the active classification for any of the system classifications: the
        /// classification, class, code, type and abbreviation of each; none without the file.
        /// </summary>
        public static List<string[]> systemClassificationCodes(CRevDocument rdoc, List<int> systemClassifications)
        {
            string file = Path.Combine(Path.GetDirectoryName(classificationFile(rdoc)), "SystemClassification.txt");
            if (!File.Exists(file))
            {
                return new List<string[]>();
            }
            List<string> wanted = systemClassifications.Select(c => ((MEPSystemClassification)c).ToString()).ToList();
            return File.ReadAllLines(file).Where(l => !l.StartsWith("#")).Select(l => l.Split('\t'))
                .Where(f => f.Length == 6 && wanted.Contains(f[0].Trim())).Select(f => f.Skip(1).Select(v => v.Trim()).ToArray()).ToList();
        }

        private static CRevClassification find(CRevDocument rdoc, string guid)
        {
            return string.IsNullOrEmpty(guid) ? null : classifications(rdoc).FirstOrDefault(c => c.Guid == guid);
        }

        private static bool showWindow(ClassificationSelectVM vm)
        {
            return WindowManager.Instance.ShowWindow(new ClassificationSelectWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = Guid.NewGuid().ToString();

        private static readonly DataContractSerializer sm_serializer = new DataContractSerializer(typeof(List<CRevClassification>));
    }
}
