using System;
using Welvidor.BelviLix.Features.Common.Utils;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// View model of the segment offset window. The offset is entered in millimetres above the
    /// reference level for the segment's centre, top or bottom; it is in error when it is not a
    /// number or puts the centre outside the limits, which are the narrower collar limits while
    /// terminal collars are adjusted. Each change raises ConfChanged for the preview.
    /// </summary>
    public class ChangeSegmentOffsetVM : WindowVM
    {
        public event EventHandler ConfChanged;

        public event EventHandler AlignmentRequested;

        public ChangeSegmentOffsetVM(double outerHeight_mm, bool matchJustification)
        {
            m_outerHeight = outerHeight_mm;
            MatchJustification = matchJustification;
            AlignmentTarget = AlignmentTarget.Center;
            AlignCommand = new RelayCommand(o => AlignmentRequested?.Invoke(this, EventArgs.Empty));
        }

        public AlignmentVM AlignmentVm { get; } = new AlignmentVM();

        public CRevPreviewVM PreviewVm { get; } = new CRevPreviewVM();

        public RelayCommand AlignCommand { get; private set; }

        public bool MatchJustification { get; private set; }

        public string InfoMessage { get => PropertyValue(() => InfoMessage); private set => SetPropertyValue(() => InfoMessage, value); }

        public bool AllowAdjustTerminalCollar { get => PropertyValue(() => AllowAdjustTerminalCollar); set => SetPropertyValue(() => AllowAdjustTerminalCollar, value); }

        public bool AdjustTerminalCollar
        {
            get => PropertyValue(() => AdjustTerminalCollar);
            set { SetPropertyValue(() => AdjustTerminalCollar, value); validate(); }
        }

        public bool UseFixedSegmentLength
        {
            get => PropertyValue(() => UseFixedSegmentLength);
            set { SetPropertyValue(() => UseFixedSegmentLength, value); changed(); }
        }

        /// <summary>
        /// The part of the segment the offset is for; changing it keeps the segment where it is.
        /// </summary>
        public AlignmentTarget AlignmentTarget
        {
            get => PropertyValue(() => AlignmentTarget);
            set
            {
                SetPropertyValue(() => AlignmentTarget, value == AlignmentTarget.Default ? AlignmentTarget.Center : value);
                SetPropertyValue(() => Offset, format(CenterOffsetRelative + partOffset()));
            }
        }

        public string Offset
        {
            get => PropertyValue(() => Offset);
            set
            {
                SetPropertyValue(() => Offset, value);
                double offset;
                m_parsed = double.TryParse(value, out offset);
                if (m_parsed)
                {
                    CenterOffsetRelative = offset - partOffset();
                }
                OffsetChanged = true;
                validate();
            }
        }

        public double CenterOffsetRelative { get; private set; }

        public bool OffsetChanged { get; private set; }

        public bool OffsetError { get => PropertyValue(() => OffsetError); private set => SetPropertyValue(() => OffsetError, value); }

        /// <summary>
        /// The allowed range of the entered offset, for the current target.
        /// </summary>
        public string LimitsText { get => PropertyValue(() => LimitsText); private set => SetPropertyValue(() => LimitsText, value); }

        public void SetInfoMessage(string message)
        {
            InfoMessage = message;
        }

        public void SetMinMaxOffset(double minOffset, double maxOffset, double minOffsetFromSnap, double maxOffsetFromSnap,
            double finalMinOffset, double finalMaxOffset, double finalMinOffsetSnap, double finalMaxOffsetSnap)
        {
            m_limits = new[] { minOffset, maxOffset, minOffsetFromSnap, maxOffsetFromSnap };
            m_collarLimits = new[] { finalMinOffset, finalMaxOffset, finalMinOffsetSnap, finalMaxOffsetSnap };
            validate();
        }

        /// <summary>
        /// Sets the offset of the target part of the segment, in millimetres.
        /// </summary>
        public void SetOffset(AlignmentTarget target, double offset)
        {
            SetPropertyValue(() => AlignmentTarget, target == AlignmentTarget.Default ? AlignmentTarget.Center : target);
            Offset = format(offset);
        }

        private double partOffset()
        {
            return AlignmentTarget == AlignmentTarget.Top ? m_outerHeight / 2 : AlignmentTarget == AlignmentTarget.Bottom ? -m_outerHeight / 2 : 0.0;
        }

        private void validate()
        {
            double[] limits = AdjustTerminalCollar ? m_collarLimits : m_limits;
            OffsetError = !m_parsed || CenterOffsetRelative < limits[0] - 1e-6 || CenterOffsetRelative > limits[1] + 1e-6;
            LimitsText = format(limits[2] + partOffset()) + " ... " + format(limits[3] + partOffset()) + " mm";
            changed();
        }

        private void changed()
        {
            ConfChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string format(double value)
        {
            return Math.Round(value, 1).ToString();
        }

        private readonly double m_outerHeight;

        private bool m_parsed;

        private double[] m_limits = { double.NegativeInfinity, double.PositiveInfinity, double.NegativeInfinity, double.PositiveInfinity };

        private double[] m_collarLimits = { double.NegativeInfinity, double.PositiveInfinity, double.NegativeInfinity, double.PositiveInfinity };
    }
}
