using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Common.Data.Serialization;
using Welvidor.BelviLix.Electrical.Element;
using Welvidor.BelviLix.GUI.Views;
using Welvidor.BelviLix.ViewModels;
using Welvidor.RevitCommonUtils;
using Welvidor.WPFAPI.Views.Utils;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// The cable tray filling: how the cables of the chosen systems fill a cable tray's slots. The
    /// cables are those of the chosen cable packets: one for each circuit of the devices connected
    /// to a packet, named by the circuit's wire type (else the circuit's name), under the system code
    /// of its devices (else the circuit's name). The filling is drawn as a direct shape of the
    /// casework category on the view's plane: the tray's section, its effective size in millimetres
    /// times the scale factor, and the bounds of its used slots. The element keeps the set it was
    /// drawn with and its packets, so that it can be edited.
    /// </summary>
    public static class CableTrayFilling
    {
        /// <summary>
        /// The application id of a filling element.
        /// </summary>
        public const string ApplicationId = "BelviLix Cable Tray Filling";

        /// <summary>
        /// The file of the user's named selection sets.
        /// </summary>
        public static string configFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "CableTrayFillingSets.xml"); }
        }

        /// <summary>
        /// The inner width and height of a cable tray in millimetres; a round tray gives its
        /// diameter for both. Anything that is not an MEP curve gives 0 for both.
        /// </summary>
        public static void GetEffectiveDimensions(Autodesk.Revit.DB.Element cableTray, out double effectiveWidth, out double effectiveHeight)
        {
            effectiveWidth = 0;
            effectiveHeight = 0;
            MEPCurve tray = cableTray as MEPCurve;
            if (tray == null)
            {
                return;
            }
            bool round = tray.Diameter > 0;
            effectiveWidth = UnitUtils.ConvertFromInternalUnits(round ? tray.Diameter : tray.Width, UnitTypeId.Millimeters);
            effectiveHeight = UnitUtils.ConvertFromInternalUnits(round ? tray.Diameter : tray.Height, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// The dialog for the packets and reference tray, starting from the set a filling element
        /// keeps; OK draws the filling anew, at the element's place or at the point the user picks.
        /// False when the user cancels.
        /// </summary>
        internal static bool edit(UIDocument uiDoc, List<CablePacket> packets, string referenceCableTrayId, CableTrayFillingConfigItem configItem, DirectShape filling)
        {
            Document doc = uiDoc.Document;
            CableTrayFillingConfig config = CableTrayFillingConfig.Load(configFile);
            if (!config.Items.Any())
            {
                config.SaveItem(new CableTrayFillingConfigItem(CRevString.localStr(73696, "Default"), Guid.NewGuid().ToString()));
            }
            List<CRevSystemData> electricalSystems, teleDataSystems;
            systems(doc, out electricalSystems, out teleDataSystems);
            CableTrayFillingVM vm = new CableTrayFillingVM(doc, config, configItem, electricalSystems, teleDataSystems, preview,
                () => saveConfig(config), cables(packets), referenceCableTrayId, packets.Count, 1.0);
            if (!showWindow(vm) || vm.SelectedConfigItem == null)
            {
                return false;
            }
            XYZ origin = filling?.get_BoundingBox(null).Min ?? uiDoc.Selection.PickPoint(CRevString.localStr(73698, "Pick the place of the cable tray filling"));
            using (Transaction t = new Transaction(doc, CRevString.localStr(73700, "Cable tray filling")))
            {
                t.Start();
                write(doc.ActiveView, origin, vm.SelectedConfigItem, packets, filling);
                t.Commit();
            }
            return true;
        }

        /// <summary>
        /// The cable packets of the elements: each conduit's packet once.
        /// </summary>
        internal static List<CablePacket> packets(IEnumerable<Autodesk.Revit.DB.Element> elements)
        {
            List<CablePacket> result = new List<CablePacket>();
            foreach (Conduit conduit in elements.OfType<Conduit>())
            {
                if (!result.Any(p => p.conduits.Any(c => c.Id == conduit.Id)))
                {
                    result.Add(new CablePacket(conduit));
                }
            }
            return result;
        }

        /// <summary>
        /// The cables of the packets by system code.
        /// </summary>
        internal static Dictionary<string, List<CableData>> cables(IEnumerable<CablePacket> packets)
        {
            Dictionary<string, List<CableData>> result = new Dictionary<string, List<CableData>>();
            foreach (CablePacket packet in packets)
            {
                foreach (var circuit in packet.connectedDevices().GroupBy(d => new ElectricalDevice(d).Circuit?.Id).Where(g => g.Key != null))
                {
                    ElectricalSystem system = new ElectricalDevice(circuit.First()).Circuit;
                    string code = systemCode(circuit.First(), system);
                    string wireType = new CRevElementSettings(system).value("Wire Type");
                    if (!result.ContainsKey(code))
                    {
                        result[code] = new List<CableData>();
                    }
                    result[code].Add(new CableData { name = string.IsNullOrEmpty(wireType) ? system.Name : wireType });
                }
            }
            return result;
        }

        /// <summary>
        /// The systems of the project's circuits by code: those fed by a panel board, switch board or
        /// transformer are electrical, the others tele and data systems.
        /// </summary>
        internal static void systems(Document doc, out List<CRevSystemData> electricalSystems, out List<CRevSystemData> teleDataSystems)
        {
            electricalSystems = new List<CRevSystemData>();
            teleDataSystems = new List<CRevSystemData>();
            foreach (ElectricalSystem circuit in new FilteredElementCollector(doc).OfClass(typeof(ElectricalSystem)).Cast<ElectricalSystem>())
            {
                FamilyInstance panel = circuit.BaseEquipment as FamilyInstance;
                List<CRevSystemData> systems = panel != null && !new ElectricalPanel(panel).IsSupportedPanelTypeForCalculation ? teleDataSystems : electricalSystems;
                foreach (string code in circuit.Elements.Cast<Autodesk.Revit.DB.Element>().Where(e => !ElectricalPanel.IsPanel(e)).Select(e => systemCode(e, circuit)).Distinct())
                {
                    if (!electricalSystems.Concat(teleDataSystems).Any(s => s.Code == code))
                    {
                        systems.Add(new CRevSystemData(code, code));
                    }
                }
            }
            electricalSystems.Sort((a, b) => string.CompareOrdinal(a.Code, b.Code));
            teleDataSystems.Sort((a, b) => string.CompareOrdinal(a.Code, b.Code));
        }

        /// <summary>
        /// The drawing of the set with the cables: the tray's section, with the cables of each used
        /// slot listed in it and, when the set shows them, the slot widths below.
        /// </summary>
        public static Image preview(CableTrayFillingConfigItem item, Dictionary<string, List<CableData>> cables)
        {
            Bitmap image = new Bitmap(400, 240);
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(System.Drawing.Color.White);
                double scale = Math.Min(340.0 / Math.Max(item.EffectiveWidth, 1), 140.0 / Math.Max(item.EffectiveHeight, 1));
                List<PointF[]> lines = section(item, scale)
                    .Select(l => l.Select(p => new PointF(30 + (float)p.U, 190 - (float)p.V)).ToArray()).ToList();
                foreach (PointF[] line in lines)
                {
                    g.DrawLine(Pens.Black, line[0], line[1]);
                }
                float x = 30;
                foreach (CableTraySlotItem slot in item.SlotItems.Where(s => s.SlotInUse))
                {
                    float width = (float)(slot.Width * scale);
                    IEnumerable<string> names = slot.SystemCodes.Where(cables.ContainsKey).SelectMany(c => cables[c]).GroupBy(c => c.name).Select(c => c.Count() + "x" + c.Key);
                    g.DrawString(string.Join("\n", names), font, Brushes.Black, new RectangleF(x + 2, 52, Math.Max(width - 4, 1), 136));
                    if (item.ShowSlotWidths)
                    {
                        g.DrawString(slot.Width + " mm", font, Brushes.Black, x + 2, 196);
                    }
                    x += width;
                }
            }
            return image;
        }

        /// <summary>
        /// Draws the filling of the set at the origin on the view's plane, into the filling element
        /// given or a new one, and keeps the set and the packets in it. Needs an open transaction.
        /// </summary>
        internal static DirectShape write(View view, XYZ origin, CableTrayFillingConfigItem item, IEnumerable<CablePacket> packets, DirectShape filling)
        {
            Document doc = view.Document;
            filling = filling ?? DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Casework));
            Func<UV, XYZ> place = p => origin + view.RightDirection * millimetres(p.U * item.ScaleFactor) + view.UpDirection * millimetres(p.V * item.ScaleFactor);
            filling.SetShape(section(item, 1.0).Select(l => (GeometryObject)Line.CreateBound(place(l[0]), place(l[1]))).ToList());
            filling.ApplicationId = ApplicationId;
            CableTrayFillingElementData data = new CableTrayFillingElementData(item, packets.Select(p => p.conduits[0].UniqueId).ToList());
            using (StringWriter writer = new StringWriter())
            using (System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(writer))
            {
                sm_serializer.WriteObject(xml, data);
                xml.Flush();
                filling.ApplicationDataId = writer.ToString();
            }
            return filling;
        }

        /// <summary>
        /// What a filling element keeps; null for an element that is no filling.
        /// </summary>
        internal static CableTrayFillingElementData read(DirectShape filling)
        {
            if (filling.ApplicationId != ApplicationId)
            {
                return null;
            }
            using (System.Xml.XmlReader xml = System.Xml.XmlReader.Create(new StringReader(filling.ApplicationDataId)))
            {
                return (CableTrayFillingElementData)sm_serializer.ReadObject(xml);
            }
        }

        /// <summary>
        /// The lines of the tray's section in millimetres times the scale, from its bottom left
        /// corner: its sides and bottom, the back edges of a three-dimensional tray and the bounds
        /// between its used slots.
        /// </summary>
        private static List<UV[]> section(CableTrayFillingConfigItem item, double scale)
        {
            double w = item.EffectiveWidth * scale;
            double h = item.EffectiveHeight * scale;
            List<UV[]> lines = new List<UV[]>
            {
                new[] { new UV(0, h), new UV(0, 0) }, new[] { new UV(0, 0), new UV(w, 0) }, new[] { new UV(w, 0), new UV(w, h) }
            };
            if (item.Shape != (int)CRevCableTrayShape.eTwoDimensions)
            {
                double d = h / 2;
                lines.Add(new[] { new UV(0, h), new UV(d, h + d) });
                lines.Add(new[] { new UV(w, h), new UV(w + d, h + d) });
                lines.Add(new[] { new UV(w, 0), new UV(w + d, d) });
                lines.Add(new[] { new UV(w + d, d), new UV(w + d, h + d) });
            }
            double x = 0;
            List<CableTraySlotItem> used = item.SlotItems.Where(s => s.SlotInUse).ToList();
            foreach (CableTraySlotItem slot in used.Take(used.Count - 1))
            {
                x += slot.Width * scale;
                lines.Add(new[] { new UV(x, 0), new UV(x, h) });
            }
            return lines;
        }

        private static string systemCode(Autodesk.Revit.DB.Element device, ElectricalSystem circuit)
        {
            string code = string.Empty;
            CElementParameters.tryGetValue(device, CSharedParamId.ParamSystemTypesCode, ref code);
            return string.IsNullOrEmpty(code) ? circuit.Name : code;
        }

        private static double millimetres(double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Millimeters);
        }

        private static bool saveConfig(CableTrayFillingConfig config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(configFile));
            return config.Save(configFile);
        }

        private static bool showWindow(CableTrayFillingVM vm)
        {
            return WindowManager.Instance.ShowWindow(new CableTrayFillingWindow(), vm, sm_vmId, true);
        }

        private static readonly string sm_vmId = Guid.NewGuid().ToString();

        private static readonly DataContractSerializer sm_serializer = new DataContractSerializer(typeof(CableTrayFillingElementData));
    }
}
