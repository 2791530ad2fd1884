using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.BelviLix.Features.Common.Data;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the device connection window: the elbow angle, duct type, flex duct type of the
    /// last leg (none: a duct) and junction the connection is made with, whether several devices are
    /// picked, the error and warning shown and the preview's views. A change of the angle raises
    /// AngleChanged, of the other choices ConfChanged, of the selection mode SelectionModeChanged.
    /// </summary>
    public class DeviceConnectionVM : WindowVM
    {
        public event EventHandler ConfChanged;

        public event EventHandler AngleChanged;

        public DeviceConnectionVM(DeviceConnectionModelData modelData)
        {
            DuctTypes = modelData.DuctTypes.Select(t => new SimpleItemVM(t.Name, t.Id.Value)).ToList();
            SetPropertyValue(() => SelectedDuctType, DuctTypes.FirstOrDefault(t => t.Id == modelData.SelectedDuctType.Value) ?? DuctTypes.FirstOrDefault());
            FlexDuctTypes = new[] { new SimpleItemVM("<None>", -1) }.Concat(modelData.FlexDuctTypes.Select(t => new SimpleItemVM(t.Name, t.Id.Value))).ToList();
            SetPropertyValue(() => SelectedFlexDuctType, FlexDuctTypes[0]);
            SetPropertyValue(() => JunctionType, modelData.JunctionType);
            SetPropertyValue(() => MultipleDevices, modelData.MultipleDevices);
            UpdateAngleList(modelData.Angles);
        }

        public CRevPreviewVM PreviewVm { get; } = new CRevPreviewVM();

        /// <summary>
        /// Told when the user switches between one device and several.
        /// </summary>
        public Action<object> SelectionModeChanged { get; set; }

        public List<double> Angles { get => PropertyValue(() => Angles); private set => SetPropertyValue(() => Angles, value); }

        public double SelectedAngle
        {
            get => PropertyValue(() => SelectedAngle);
            set { changed(() => SelectedAngle, value, AngleChanged); }
        }

        public List<SimpleItemVM> DuctTypes { get; private set; }

        public SimpleItemVM SelectedDuctType
        {
            get => PropertyValue(() => SelectedDuctType);
            set { changed(() => SelectedDuctType, value, ConfChanged); }
        }

        public List<SimpleItemVM> FlexDuctTypes { get; private set; }

        public SimpleItemVM SelectedFlexDuctType
        {
            get => PropertyValue(() => SelectedFlexDuctType);
            set { changed(() => SelectedFlexDuctType, value, ConfChanged); }
        }

        public List<PreferredJunctionType> JunctionTypes { get; } = new List<PreferredJunctionType> { PreferredJunctionType.Tee, PreferredJunctionType.Tap };

        public PreferredJunctionType JunctionType
        {
            get => PropertyValue(() => JunctionType);
            set { changed(() => JunctionType, value, ConfChanged); }
        }

        public bool MultipleDevices
        {
            get => PropertyValue(() => MultipleDevices);
            set { changed(() => MultipleDevices, value, (sender, args) => SelectionModeChanged?.Invoke(this)); }
        }

        public string ErrorMsg { get => PropertyValue(() => ErrorMsg); set => SetPropertyValue(() => ErrorMsg, value); }

        public string WarningMsg { get => PropertyValue(() => WarningMsg); set => SetPropertyValue(() => WarningMsg, value); }

        /// <summary>
        /// The angles of the picked devices; the chosen angle stays chosen while the list holds it,
        /// else the largest is chosen.
        /// </summary>
        public void UpdateAngleList(List<double> angles)
        {
            Angles = angles;
            if (angles.Count > 0 && !angles.Contains(SelectedAngle))
            {
                SelectedAngle = angles.Max();
            }
        }

        private void changed<T>(System.Linq.Expressions.Expression<Func<T>> property, T value, EventHandler handler)
        {
            T old = PropertyValue(property);
            SetPropertyValue(property, value);
            if (!Equals(old, value))
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
