/*
 * Provides the WPF binding layer for a segment adjustment dialog: SegmentAdjustmentVM keeps no
 * state of its own beyond a closed flag and forwards every option to a shared
 * SegmentAdjustmentData object, raising PropertyChanged after each write. Several setters send ESC
 * through RevitModifyInteraction after storing the new value, and QuitView posts ESC keystrokes
 * straight to the Revit window. Linked options are kept consistent inside the properties
 * themselves: alignment and spacing can never both be off, and the rounding options follow the
 * center-to-center choice. EnumConverter maps enum values to integers and back for bindings.
 */
using BelviLix.Plugins.Common;
using BelviLixModifyUtility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using System.ComponentModel.DataAnnotations;
using SelvaLin;
using NorroVan;

namespace BelviLix.Modify.UI.ViewModels
{
    /// <summary>
    /// Converts between an enum and its integer value for bindings whose ConverterParameter is the
    /// enum Type; without a Type parameter Convert yields 0 and ConvertBack yields null.
    /// </summary>
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int iResult = 0;
            if (parameter is Type t)
            {
                // value.ToString() is parsed by name, so value must be non-null; e.g. with
                // AlignmentOptionEnum as parameter, TopAlignment becomes that member's integer.
                iResult = (int)Enum.Parse(t, value.ToString());
            }

            return iResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum eResult = null;
            if (parameter is Type t)
            {
                // Enum.Parse also accepts numeric text, so an int such as 1 from the view becomes
                // the member with that value; a number with no matching member still parses.
                eResult = (Enum)Enum.Parse(t, value.ToString());
            }

            return eResult;
        }
    }

    public class SegmentAdjustmentVM : CBaseViewModel
    {
        private bool m_bClosed = false;
        /// <summary>
        /// Shared with whoever created the view model; all bound properties read and write it
        /// directly, so the creator sees every change without copying back.
        /// </summary>
        private SegmentAdjustmentData m_SegmentAdjustmentData;

        public bool WindowClosed
        {
            get
            {
                return m_bClosed;
            }
        }

        public bool IsAlignmentChecked
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckedAlignment;
            }
            set
            {
                m_SegmentAdjustmentData.IsCheckedAlignment = value;
                // Keeps at least one of alignment and spacing checked: unchecking alignment while
                // spacing is off re-checks spacing through its setter, which then sends ESC
                // itself, so ESC goes out once either way.
                if (!m_SegmentAdjustmentData.IsCheckedAlignment && !m_SegmentAdjustmentData.IsCheckedSpacing)
                {
                    IsSpacingChecked = true;
                }
                else
                {
                    RevitModifyInteraction.SendESC();
                }
                OnPropertyChanged(nameof(IsAlignmentChecked));
            }
        }

        public AlignmentOptionEnum AlignmentOption
        {
            get
            {
                return m_SegmentAdjustmentData.AlignmentOption;
            }
            set
            {
                m_SegmentAdjustmentData.AlignmentOption = value;
                OnPropertyChanged(nameof(AlignmentOption));
                // CustomizedHeightStr and ImageAdjustment are computed from AlignmentOption, so
                // they must be re-announced here or the view keeps their old values.
                OnPropertyChanged(nameof(CustomizedHeightStr));
                OnPropertyChanged(nameof(ImageAdjustment));
            }
        }

        public double CustomizedHeight
        {
            get
            {
                return m_SegmentAdjustmentData.CustomizedHeight;
            }
            set
            {
                m_SegmentAdjustmentData.CustomizedHeight = value;
                OnPropertyChanged(nameof(CustomizedHeight));
            }
        }

        public bool IsElevationChecked
        {
            get
            {
                return m_SegmentAdjustmentData.IsElevationChecked;
            }
            set
            {
                m_SegmentAdjustmentData.IsElevationChecked = value;
                RevitModifyInteraction.SendESC();
                OnPropertyChanged(nameof(IsElevationChecked));
            }
        }

        public bool IsWithInsulationChecked
        {
            get
            {
                return m_SegmentAdjustmentData.IsWithInsulationChecked;
            }
            set
            {
                m_SegmentAdjustmentData.IsWithInsulationChecked = value;
                OnPropertyChanged(nameof(IsWithInsulationChecked));
            }
        }

        public bool IsSpacingChecked
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckedSpacing;
            }
            set
            {
                m_SegmentAdjustmentData.IsCheckedSpacing = value;
                // Mirror of the rule in IsAlignmentChecked; the nested setter call cannot loop
                // because it sets the other flag to true.
                if (!m_SegmentAdjustmentData.IsCheckedAlignment && !m_SegmentAdjustmentData.IsCheckedSpacing)
                {
                    IsAlignmentChecked = true;
                }
                else
                {
                    RevitModifyInteraction.SendESC();
                }
                OnPropertyChanged(nameof(IsSpacingChecked));
            }
        }

        public string CustomizedHeightStr
        {
            get
            {
                string sResult = "";
                // Bottom, center and top each map to a localized resource string; any other option
                // value gives an empty string.
                if (AlignmentOption == AlignmentOptionEnum.BottomAlignment)
                {
                    sResult = NorroVanRes.ResourceManager.GetString("CustomizedBottomHeight");
                }
                else if (AlignmentOption == AlignmentOptionEnum.CenterAlignment)
                {
                    sResult = NorroVanRes.ResourceManager.GetString("CustomizedCenterHeight");
                }
                else if (AlignmentOption == AlignmentOptionEnum.TopAlignment)
                {
                    sResult = NorroVanRes.ResourceManager.GetString("CustomizedTopHeight");
                }

                return sResult;
            }
        }

        public bool IsCenterToCenterChecked
        {
            get
            {
                // Reading this property also sets RoundEnabled to the opposite value, which raises
                // RoundEnabled's change notification; when the view then reads RoundEnabled as
                // false, its getter clears IsRoundChecked. The setter only notifies this property,
                // so the rounding controls update through that re-read of the getter.
                if (m_SegmentAdjustmentData.IsCenterToCenterChecked)
                {
                    RoundEnabled = false;
                }
                else
                {
                    RoundEnabled = true;
                }

                return m_SegmentAdjustmentData.IsCenterToCenterChecked;
            }
            set
            {
                m_SegmentAdjustmentData.IsCenterToCenterChecked = value;
                OnPropertyChanged(nameof(IsCenterToCenterChecked));
            }
        }

        public string InputCenterToCenterValue
        {
            get
            {
                return m_SegmentAdjustmentData.CenterToCenterValue;
            }
            set
            {
                m_SegmentAdjustmentData.CenterToCenterValue = value;
                OnPropertyChanged(nameof(InputCenterToCenterValue));
            }
        }

        public string InputEdgeToEdgeValue
        {
            get
            {
                return m_SegmentAdjustmentData.EdgeToEdgeValue;
            }
            set
            {
                m_SegmentAdjustmentData.EdgeToEdgeValue = value;
                OnPropertyChanged(nameof(InputEdgeToEdgeValue));
            }
        }

        public bool IsRoundChecked
        {
            get
            {
                return m_SegmentAdjustmentData.IsRoundChecked;
            }
            set
            {
                m_SegmentAdjustmentData.IsRoundChecked = value;
                OnPropertyChanged(nameof(IsRoundChecked));
            }
        }

        public short RoundValue
        {
            get
            {
                return m_SegmentAdjustmentData.RoundValue;
            }
            set
            {
                m_SegmentAdjustmentData.RoundValue = value;
                OnPropertyChanged(nameof(RoundValue));
            }
        }

        public bool RoundEnabled
        {
            get
            {
                // Disabled rounding forces IsRoundChecked off each time this is read, so a
                // disabled round option can't stay checked.
                if (!(m_SegmentAdjustmentData.RoundEnabled))
                {
                    IsRoundChecked = false;
                }

                return m_SegmentAdjustmentData.RoundEnabled;
            }
            set
            {
                m_SegmentAdjustmentData.RoundEnabled = value;
                OnPropertyChanged(nameof(RoundEnabled));
            }
        }

        /// <summary>
        /// A new dictionary is built on every read; keys equal values (10, 20, 50, 100), matching
        /// the short type of RoundValue.
        /// </summary>
        public IDictionary<short, short> ArrayRoundValue
        {
            get
            {
                return new Dictionary<short, short>()
                {
                   { 10 , 10 },
                   { 20 , 20 },
                   { 50 , 50 },
                   { 100 , 100 },
                };
            }
        }

        public string ImageAdjustment
        {
            get
            {
                string sResult = "";
                // Returns a name string per alignment option, empty for any other value; it
                // refreshes only through the notification raised by AlignmentOption.
                if (AlignmentOption == AlignmentOptionEnum.BottomAlignment)
                {
                    sResult = "BottomAdjustment";
                }
                else if (AlignmentOption == AlignmentOptionEnum.CenterAlignment)
                {
                    sResult = "CenterAdjustment";
                }
                else if (AlignmentOption == AlignmentOptionEnum.TopAlignment)
                {
                    sResult = "TopAdjustment";
                }

                return sResult;
            }
        }

        public bool IsCheckDucts
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckDucts;
            }
            set
            {
                // Each of the four category filters sends ESC after storing the value, as
                // IsElevationChecked does; IsWithInsulationChecked and CustomizedHeight do not.
                m_SegmentAdjustmentData.IsCheckDucts = value;
                RevitModifyInteraction.SendESC();
                OnPropertyChanged(nameof(IsCheckDucts));
            }
        }

        public bool IsCheckPipes
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckPipes;
            }
            set
            {
                m_SegmentAdjustmentData.IsCheckPipes = value;
                RevitModifyInteraction.SendESC();
                OnPropertyChanged(nameof(IsCheckPipes));
            }
        }

        public bool IsCheckCableTrays
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckCableTrays;
            }
            set
            {
                m_SegmentAdjustmentData.IsCheckCableTrays = value;
                RevitModifyInteraction.SendESC();
                OnPropertyChanged(nameof(IsCheckCableTrays));
            }
        }

        public bool IsCheckConduits
        {
            get
            {
                return m_SegmentAdjustmentData.IsCheckConduits;
            }
            set
            {
                m_SegmentAdjustmentData.IsCheckConduits = value;
                RevitModifyInteraction.SendESC();
                OnPropertyChanged(nameof(IsCheckConduits));
            }
        }

        /// <summary>
        /// Leaves the data object null; since every property dereferences it, bindings work only on
        /// instances made with the data constructor.
        /// </summary>
        public SegmentAdjustmentVM()
        {
        }

        public SegmentAdjustmentVM(SegmentAdjustmentData segmentAlignmentData)
        {
            m_SegmentAdjustmentData = segmentAlignmentData;
        }

        public void QuitView()
        {
            // The flag is set first; PostMessage only queues the two key-down messages and
            // returns, so WindowClosed is already true when Revit's window processes them.
            m_bClosed = true;
            User32.PostMessage(User32._revit_window_handle, User32.WM_KEYDOWN, (IntPtr)27, (IntPtr)0);  // post Esc to revit
            User32.PostMessage(User32._revit_window_handle, User32.WM_KEYDOWN, (IntPtr)27, (IntPtr)0);  // post Esc to revit
        }
    }
}
