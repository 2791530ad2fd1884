/*
 * Collects elements of one category from each loaded Revit link of a document, turns each element
 * into a data object, and shows the results in a selection dialog. The category and the dialog
 * texts come from an attribute on the data class. Properties that carry a property attribute are
 * filled from matching element parameters through reflection. Items are grouped per link in a view
 * model that the dialog binds to. The list overload returns the checked items of the chosen link,
 * while the space overload can pull extra categories and returns the whole view model.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BelviLix.Plugins.Features1.UI.Models;
using NorroVan;
using NorroVan.Models;
using NorroVan.Utils;
using NorroVan.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace BelviLix.Plugins.Features1.UI.Views
{
    /// <summary>
    /// Stateless helper: both overloads build a fresh view model and dialog on each call.
    /// </summary>
    public class LinkInstanceFactory
    {
        /// <summary>
        /// 获取链接文件中Catecgory类别的数据
        /// </summary>
        /// <param name="checkRepeat">第一个参数是当前选中的数据,返回值若是true，则会重复导入选中的数据</param>
        public static List<T> GetLinkInstanceData<T>(Document doc, Window ownerWin, Func<List<T>, List<T>> preDealDatas = null, Predicate<List<T>> checkRepeat = null) where T : BaseData, new()
        {
            // Returned as the empty result when no attribute is found, when there are no links,
            // when the dialog is cancelled and when any exception is caught below.
            List<T> error = new();
            try
            {
                // Set before the resource lookups below so that the titles are read in the
                // language Revit is running in.
                Thread.CurrentThread.CurrentUICulture = NorroVan.ViewModels.ViewManager.StaticData.RevitCulture;

                SelectedLinkInstanceVm<T> SelectedVms = new();
                // The view model consults this predicate, which gets the currently selected data.
                // Adding a null delegate leaves the event unchanged.
                SelectedVms.PreCheckRepeat += checkRepeat;
                var type = typeof(T);
                var classAttr = type.GetCustomAttribute<LinkInstanceClassAttribute>();
                // Without the class attribute there is no category to query, so no dialog is
                // shown.
                if (classAttr == null) return error;

                SelectedVms.IsHaveMonitor = classAttr.IsHaveMonitor;
                SelectedVms.Title = NorroVanRes.ResourceManager.GetString("LinkInstanceTitle_" + classAttr.Title);
                SelectedVms.StyleName = classAttr.StyleName;
                SelectedVms.GridTitle = NorroVanRes.ResourceManager.GetString("LinkInstanceGridTile_" + classAttr.GridTitle);

                var linkinstanceDatas = doc.GetElements<RevitLinkInstance>();
                // A document with no link instances warns the user and returns at once, before any
                // dialog is built.
                if (linkinstanceDatas.Count == 0)
                {
                    string caption = NorroVanRes.UI_Warning_Title;
                    string message = NorroVanRes.UI_Unlink_Warning;
                    MessageBox.Show(message, caption);
                    return error;
                }

                foreach (var linkinstanceData in linkinstanceDatas)
                {
                    var linkdoc = linkinstanceData.GetLinkDocument();
                    // Unloaded links have no linked document and produce no group.
                    if (linkdoc == null) continue;
                    if (typeof(T) == typeof(ScopeBoxesModel))
                    {
                        // For scope boxes, links whose file path ends in ".ifc.rvt" (in any letter
                        // case) are skipped entirely and get no group.
                        if (linkdoc.PathName.ToLower().EndsWith(".ifc.rvt"))
                            continue;
                    }
                    var linkData = new LinkDataItems<T>() { Name = linkinstanceData.Name };
                    // The group is added before it is filled, so a link with no matching elements
                    // still shows up as an empty entry.
                    SelectedVms.LinkDataItems.Add(linkData);

                    var datas1 = linkdoc.GetElements<Element>(classAttr.Catecgory);
                    foreach (var d in datas1)
                    {
                        // The new() constraint ensures that T has a parameterless constructor for
                        // this call.
                        var data = Activator.CreateInstance(type) as T;
                        // Each item gets the view model's UpdateMultiCheck callback.
                        data.UpdateMultiChecked = SelectedVms.UpdateMultiCheck;
                        data.Name = d.Name;
                        var properties = type.GetProperties();
                        foreach (var propertie in properties)
                        {
                            var attr = propertie.GetCustomAttribute<LinkInstancePropertyAttribute>();
                            if (attr != null)
                            {
                                Parameter parameter = null;
                                // INVALID means "look up by name": a property with an empty name
                                // is skipped, and otherwise the first parameter with that name is
                                // used.
                                if (attr.Parameter == BuiltInParameter.INVALID)
                                {
                                    if (string.IsNullOrEmpty(attr.ParaName))
                                        continue;
                                    if (attr.IsParaNameSourceKey)
                                        parameter = d.GetParameters(attr.ParaName).FirstOrDefault();
                                    else
                                        parameter = d.GetParameters(attr.ParaName).FirstOrDefault();
                                }
                                else
                                    parameter = d.get_Parameter(attr.Parameter);
                                // When the element lacks the parameter, the property keeps its
                                // default value.
                                if (parameter != null)
                                {
                                    if (propertie.PropertyType == typeof(int))
                                    {
                                        propertie.SetValue(data, parameter.AsInteger());
                                    }
                                    else if (propertie.PropertyType == typeof(bool))
                                    {
                                        // Only a stored integer of exactly 1 maps to true, so 0, 2
                                        // or -1 all give false.
                                        propertie.SetValue(data, parameter.AsInteger() == 1);
                                    }
                                    else if (propertie.PropertyType == typeof(double))
                                    {
                                        propertie.SetValue(data, parameter.AsDouble());
                                    }
                                    else if (propertie.PropertyType == typeof(Element))
                                    {
                                        // The element id is resolved against the linked document
                                        // the element came from.
                                        propertie.SetValue(data, linkdoc.GetElement(parameter.AsElementId()));
                                    }
                                    else
                                    {
                                        // Any other property type receives the parameter's
                                        // formatted display string.
                                        propertie.SetValue(data, parameter.AsValueString());
                                    }
                                }
                            }
                        }
                        var setOtherDataMethodInfo = type.GetMethod("SetOtherData");
                        // The optional SetOtherData hook gets both the link instance and the
                        // source element. Types without the hook skip it, because GetMethod
                        // returns null.
                        setOtherDataMethodInfo?.Invoke(data, new object[] { linkinstanceData, d });
                        linkData.Datas.Add(data);
                    }
                    // Runs once per link, after all its items are built, and replaces that link's
                    // list with whatever the delegate returns.
                    if (preDealDatas != null)
                        linkData.Datas = preDealDatas(linkData.Datas);

                    // For levels, the link's LevelBase becomes the most frequent ElevationBase
                    // among its items.
                    if (typeof(T) == typeof(ProjectWizardLevel))
                    {
                        Dictionary<string, int> dic = new();
                        foreach (var t in linkData.Datas)
                        {
                            ProjectWizardLevel wizardLevel = t as ProjectWizardLevel;
                            if (dic.ContainsKey(wizardLevel.ElevationBase))
                            {
                                dic[wizardLevel.ElevationBase] += 1;
                            }
                            else
                            {
                                dic.Add(wizardLevel.ElevationBase, 1);
                            }
                        }
                        int max = 0;
                        foreach (var d in dic)
                        {
                            // The strict comparison keeps the first key reached on a tie. For
                            // example, the counts {A:3, B:3, C:1} give A.
                            if (d.Value > max)
                            {
                                max = d.Value;
                                linkData.LevelBase = d.Key;
                            }
                        }
                    }
                }

                // This catches the case where links exist but every one was unloaded or skipped,
                // so no group was built.
                if (SelectedVms.LinkDataItems.Count == 0)
                {
                    string caption = NorroVanRes.UI_Warning_Title;
                    string message = NorroVanRes.UI_Unlink_Warning;
                    MessageBox.Show(message, caption);
                    return error;
                }

                WinSelectedLinkInstance SLI = new()
                {
                    DataContext = SelectedVms,
                    Owner = ownerWin,
                };
                {
                    // ShowDialog blocks until the window closes and returns true only when the
                    // dialog sets an accepted result.
                    var result = SLI.ShowDialog();
                    if (result == true)
                    {

                        // When the monitor option is checked, the Manage Monitors command is
                        // posted instead of importing. Revit runs a posted command only after the
                        // current command returns.
                        if (SelectedVms.IsCheckMonitor)
                        {
                            var revitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ManageMonitors);
                            var uIDocument = new UIDocument(doc);
                            var uIApplication = uIDocument.Application;
                            if (uIApplication.CanPostCommand(revitCommandId))
                            {
                                uIApplication.PostCommand(revitCommandId);
                            }
                            // The empty list means the caller imports nothing in this case.
                            return new List<T>();
                        }
                        // Only checked items of the selected link are returned. With no link
                        // selected, the result is null rather than empty.
                        return SelectedVms.SelectedItem?.Datas?.Where(t => t.IsChecked)?.ToList();
                    }
                }
            }
            catch (Exception)
            {
            }

            return error;
        }
        /// <summary>
        /// The space variant. Every data object is created as a SpaceModel. It returns the filled
        /// view model, or null when there is no attribute, no usable link or the dialog is
        /// cancelled. This overload has no try/catch, so exceptions reach the caller.
        /// </summary>
        public static SelectedSpacesLinkInstanceVm<SpaceModel> GetLinkInstanceData<T>(Document doc, Window ownerWin, List<BuiltInCategory> categories = null, Func<List<SpaceModel>, List<SpaceModel>> preDealDatas = null,
                Predicate<SelectedSpacesLinkInstanceVm<SpaceModel>> checkRepeat = null)
        {
            Thread.CurrentThread.CurrentUICulture = NorroVan.ViewModels.ViewManager.StaticData.RevitCulture;

            SelectedSpacesLinkInstanceVm<SpaceModel> SelectedVms = new();
            SelectedVms.PreCheckRepeat += checkRepeat;
            var type = typeof(T);
            var classAttr = type.GetCustomAttribute<LinkInstanceClassAttribute>();
            if (classAttr == null) return null;

            SelectedVms.Title = NorroVanRes.ResourceManager.GetString("LinkInstanceTitle_" + classAttr.Title);
            SelectedVms.StyleName = classAttr.StyleName;
            SelectedVms.GridTitle = NorroVanRes.ResourceManager.GetString("LinkInstanceGridTile_" + classAttr.GridTitle);

            var linkinstanceDatas = doc.GetElements<RevitLinkInstance>();
            if (linkinstanceDatas.Count == 0)
            {
                string caption = NorroVanRes.UI_Warning_Title;
                string message = NorroVanRes.UI_Unlink_Warning;
                MessageBox.Show(message, caption);
                return null;
            }

            foreach (var linkinstanceData in linkinstanceDatas)
            {
                var linkdoc = linkinstanceData.GetLinkDocument();
                if (linkdoc == null) continue;

                // The link instance is kept on each group so that the caller can reach it through
                // the returned view model.
                var linkData = new LinkDataItems<NorroVan.Models.SpaceModel>() { Name = linkinstanceData.Name, RevitLinkInstance = linkinstanceData };
                SelectedVms.LinkDataItems.Add(linkData);

                var datas1 = linkdoc.GetElements<Element>(classAttr.Catecgory);
                // Extra categories are appended after the attribute's own category, which is
                // skipped here so its elements are not added twice. A category listed twice in the
                // argument is fetched twice.
                if (categories != null && categories.Count > 0)
                {
                    foreach (var category in categories)
                    {
                        if (category != classAttr.Catecgory)
                            datas1.AddRange(linkdoc.GetElements<Element>(category));
                    }
                }

                foreach (var d in datas1)
                {
                    // Spatial elements with zero or negative area are left out, while elements of
                    // other kinds are kept whatever their shape.
                    if (d is SpatialElement && (d as SpatialElement).Area <= 0)
                        continue;
                    var data = Activator.CreateInstance(type) as NorroVan.Models.SpaceModel;
                    data.UpdateMultiChecked = SelectedVms.UpdateMultiCheck;
                    data.Name = d.Name;
                    var properties = type.GetProperties();
                    foreach (var propertie in properties)
                    {
                        var attr = propertie.GetCustomAttribute<LinkInstancePropertyAttribute>();
                        if (attr != null)
                        {
                            Parameter parameter = null;
                            if (attr.Parameter == BuiltInParameter.INVALID)
                            {
                                if (string.IsNullOrEmpty(attr.ParaName))
                                    continue;
                                if (attr.IsParaNameSourceKey)
                                    parameter = d.GetParameters(attr.ParaName).FirstOrDefault();
                                else
                                    parameter = d.GetParameters(attr.ParaName).FirstOrDefault();
                            }
                            else
                                parameter = d.get_Parameter(attr.Parameter);
                            if (parameter != null)
                            {
                                if (propertie.PropertyType == typeof(int))
                                {
                                    propertie.SetValue(data, parameter.AsInteger());
                                }
                                else if (propertie.PropertyType == typeof(bool))
                                {
                                    propertie.SetValue(data, parameter.AsInteger() == 1);
                                }
                                else if (propertie.PropertyType == typeof(double))
                                {
                                    propertie.SetValue(data, parameter.AsDouble());
                                }
                                else if (propertie.PropertyType == typeof(Element))
                                {
                                    propertie.SetValue(data, linkdoc.GetElement(parameter.AsElementId()));
                                }
                                else
                                {
                                    propertie.SetValue(data, parameter.AsValueString());
                                }
                            }
                        }
                    }
                    var setOtherDataMethodInfo = type.GetMethod("SetOtherData");
                    setOtherDataMethodInfo?.Invoke(data, new object[] { linkinstanceData, d });
                    linkData.Datas.Add(data);
                }

                if (preDealDatas != null)
                    linkData.Datas = preDealDatas(linkData.Datas);
            }

            if (SelectedVms.LinkDataItems.Count == 0)
            {
                string caption = NorroVanRes.UI_Warning_Title;
                string message = NorroVanRes.UI_Unlink_Warning;
                MessageBox.Show(message, caption);
                return null;
            }

            WinSelectedLinkInstance SLI = new()
            {
                DataContext = SelectedVms,
                Owner = ownerWin,
            };
            // Stored before showing the dialog so that other code can reach the open window. Only
            // this overload sets it.
            LinkInstanceStaticData.MainWindow = SLI;
            {
                var result = SLI.ShowDialog();
                // The whole view model goes back, and the caller reads the selection from it
                // itself.
                if (result == true)
                    return SelectedVms;
            }

            return null;
        }
    }
}
