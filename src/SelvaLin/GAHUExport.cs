/*
 * Builds one dictionary of placeholder values and hands it, with the template path, to MiniExcel.
 * Values starts from the labels, then adds project information read from the document, the unit's
 * name and size, a fixed set of keys for each stream built by connection, and the common parts.
 * Unused streams and parts get empty strings rather than missing keys.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MiniExcelLibs;

namespace SelvaLin
{
    /// <summary>
    /// The generic AHU report: fills the template's placeholders ({{name}}) with the labels and the
    /// unit's values (project information, name, size, each stream's connection and parts, the common
    /// parts) and writes the workbook.
    /// </summary>
    public class GAHUExport
    {
        private readonly UIDocument m_uiDoc;
        private readonly GenericAHUData m_data;
        private readonly Dictionary<string, string> m_labels;

        public GAHUExport(UIDocument uiDoc, GenericAHUData data, Dictionary<string, string> labels)
        {
            m_uiDoc = uiDoc;
            m_data = data;
            m_labels = labels;
        }

        /// <summary>
        /// The placeholders' values.
        /// </summary>
        public Dictionary<string, object> Values()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            // Labels go in first, so a label whose key matches a later value is overwritten.
            foreach (KeyValuePair<string, string> label in m_labels)
            {
                values[label.Key] = label.Value;
            }
            ProjectInfo info = m_uiDoc.Document.ProjectInformation;
            // Falls back to the document title when there is no project information or no project
            // name.
            values["ProjectName"] = info?.get_Parameter(BuiltInParameter.PROJECT_NAME)?.AsString() ?? m_uiDoc.Document.Title;
            values["ProjectNumber"] = info?.Number ?? "";
            values["ClientName"] = info?.LookupParameter("Client Name")?.AsString() ?? "";
            values["ProjectAddress"] = info?.LookupParameter("Project Address")?.AsString() ?? "";
            values["Author"] = info?.LookupParameter("Author")?.AsString() ?? "";
            // Local time, written year-month-day.
            values["Date"] = DateTime.Now.ToString("yyyy-MM-dd");
            values["AHUName"] = m_data.UnitName;
            values["AHUWidth"] = m_data.Width;
            // The template's depth is the data's Length.
            values["AHUDepth"] = m_data.Length;
            values["AHUHeight"] = m_data.Height;
            connection("OutdoorAir", m_data.IfOutdoorAir, m_data.OutdoorAirConnection, values);
            connection("SupplyAir", m_data.IfSupplyAir, m_data.SupplyAirConnection, values);
            connection("ExtractAir", m_data.IfExtractAir, m_data.ExtractAirConnection, values);
            connection("ExhaustAir", m_data.IfExhaustAir, m_data.ExhaustAirConnection, values);
            GenericAHUCommonData common = m_data.AHUCommonData;
            // A common part that is not included is blank; Other is written as it is.
            values["CommonHeatexchanger"] = common.IfHeatExchanger ? common.HeatExchanger : "";
            values["CommonHeater"] = common.IfHeater ? common.Heater : "";
            values["CommonCooling"] = common.IfCooling ? common.Cooling : "";
            values["CommonInspection"] = common.IfInspection ? common.Inspection : "";
            values["CommonControlsystem"] = common.IfControlSystem ? common.ControlSystem : "";
            values["CommonOther"] = common.Other;
            return values;
        }

        private void connection(string name, bool used, GenericAHUConnectionData c, Dictionary<string, object> values)
        {
            // A part's mark is "x" only when both the stream and that part are used.
            string mark(bool b) => used && b ? "x" : "";
            // A Width of 400 and a Height of 300 give "400 x 300".
            values[name + "Size"] = used ? c.Width + " x " + c.Height : "";
            values[name + "Flow"] = used ? c.Flow : "";
            values[name + "PressureDrop"] = used ? c.PressureDrop : "";
            // The side's text is the label under "LabelAHUSide" plus the enum name, such as
            // LabelAHUSideFront; with no such label it is blank.
            values[name + "Side"] = used && m_labels.TryGetValue("LabelAHUSide" + c.Side, out string side) ? side : "";
            values[name + "Place"] = used ? c.Place : "";
            values[name + "Zoneheater"] = mark(c.IfZoneheater);
            values[name + "Filtersection"] = mark(c.IfFiltersection);
            values[name + "Silenser"] = mark(c.IfSilenser);
            values[name + "Damper"] = mark(c.IfDamper);
            values[name + "Other"] = used ? c.Other : "";
        }

        /// <summary>
        /// Writes the report from the template; false when it can't be written.
        /// </summary>
        public bool ExportExcel(string template, string fileName)
        {
            try
            {
                // Removes any file already at the path before the template is written to it.
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.File.Delete(fileName);
                }
                MiniExcel.SaveAsByTemplate(fileName, template, Values());
                return true;
            }
            catch (Exception)
            {
                // Any failure, in the delete, the template or the write, gives false with no
                // detail.
                return false;
            }
        }
    }
}
