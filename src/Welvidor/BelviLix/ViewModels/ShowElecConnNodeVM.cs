using System;
using System.Collections.Generic;

using Welvidor.WPFAPI.ViewModels;
using Welvidor.WPFAPI.ViewModels.Utils;

using Welvidor.BelviLix;

using Autodesk.Revit.DB;

using System.Drawing;

using Welvidor.BelviLix.Interop.Utils;

using Welvidor.BelviLix.Electrical.Element;
namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// ViewModel for ShowElecConnNode view
    /// </summary>
    internal class ShowElecConnNodeVM : WindowVM
    {
        /// <summary>
        /// Parameter lists and the preview image are only stored and displayed, never changed here.
        /// </summary>
        public ShowElecConnNodeVM(List<ParameterAndValueItemVM> instanceParams,
                                  List<ParameterAndValueItemVM> typeParams,
                                  string familyName,
                                  string typeName,
                                  System.Drawing.Image previewImage)
        {
            InstanceParameterItems = instanceParams;
            TypeParameterItems = typeParams;
            FamilyName = familyName;
            TypeName = typeName;
            PreviewImage = previewImage;
            // The view selector state is saved and restored with the window settings.
            PreviewVm = new CRevViewSelectorVM();
        }

        [RestorableProperty(IsNested = true)]
        public CRevViewSelectorVM PreviewVm { get; private set; }

        /// <summary>
        /// Instance parameters of the element.
        /// </summary>
        public List<ParameterAndValueItemVM> InstanceParameterItems { get; set; }

        /// <summary>
        /// Type parameters of the element.
        /// </summary>
        public List<ParameterAndValueItemVM> TypeParameterItems { get; set; }

        /// <summary>
        /// The name of the family.
        /// </summary>
        public string FamilyName { get => PropertyValue(() => FamilyName); set => SetPropertyValue(() => FamilyName, value); }

        /// <summary>
        /// The name of the family type.
        /// </summary>
        public string TypeName { get => PropertyValue(() => TypeName); set => SetPropertyValue(() => TypeName, value); }

        /// <summary>
        /// The preview image of the element.
        /// </summary>
        public System.Drawing.Image PreviewImage { get => PropertyValue(() => PreviewImage); set => SetPropertyValue(() => PreviewImage, value); }
    }
}
