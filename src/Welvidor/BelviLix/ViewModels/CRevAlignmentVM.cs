using System;
using Welvidor.WPFAPI.ViewModels;

namespace Welvidor.BelviLix.ViewModels
{
    /// <summary>
    /// The height of an element by its top, centre or bottom, in millimetres. The edge the user set
    /// last is locked; the other two follow from it and half the element's height, which the owner
    /// tells through its space delegate, once that is known.
    /// </summary>
    public class CRevAlignmentVM : VMBase
    {
        /// <summary>
        /// Half the element's height and width in millimetres; false when the size is not known.
        /// </summary>
        public delegate bool AlignmentSpaceDelegate(out int hSpace_mm, out int wSpace_mm);

        public CRevAlignmentVM(AlignmentSpaceDelegate spaceDelegate, string errorText)
        {
            m_space = spaceDelegate;
            TopOffset = field(errorText, AlignmentTarget.Top);
            CenterOffset = field(errorText, AlignmentTarget.Center);
            BottomOffset = field(errorText, AlignmentTarget.Bottom);
            LockedAlignment = AlignmentTarget.Bottom;
        }

        public CRevOffsetFieldVM TopOffset { get; private set; }

        public CRevOffsetFieldVM CenterOffset { get; private set; }

        public CRevOffsetFieldVM BottomOffset { get; private set; }

        /// <summary>
        /// Whether the element takes the justification of an element it is aligned to.
        /// </summary>
        public bool MatchJustification { get => PropertyValue(() => MatchJustification); set => SetPropertyValue(() => MatchJustification, value); }

        public bool IsAbsoluteHeightLevelsAllowed { get => PropertyValue(() => IsAbsoluteHeightLevelsAllowed); set => SetPropertyValue(() => IsAbsoluteHeightLevelsAllowed, value); }

        /// <summary>
        /// The level's elevation in millimetres, the origin of absolute heights.
        /// </summary>
        public int Elevation { get => PropertyValue(() => Elevation); set => SetPropertyValue(() => Elevation, value); }

        /// <summary>
        /// Whether the offsets are given as absolute heights; switching keeps the heights above the
        /// level.
        /// </summary>
        public bool UseAbsoluteHeightLevels
        {
            get => PropertyValue(() => UseAbsoluteHeightLevels);
            set
            {
                SetPropertyValue(() => UseAbsoluteHeightLevels, value);
                foreach (CRevOffsetFieldVM offset in new[] { TopOffset, CenterOffset, BottomOffset })
                {
                    int relative = (int)offset.ValueRelativeToOffset;
                    offset.Offset = value ? Elevation : 0;
                    offset.SetValueInternal(relative + offset.Offset);
                }
            }
        }

        /// <summary>
        /// The edge whose offset the others follow.
        /// </summary>
        public AlignmentTarget LockedAlignment { get => PropertyValue(() => LockedAlignment); private set => SetPropertyValue(() => LockedAlignment, value); }

        /// <summary>
        /// Sets the offset of an edge above the level and locks that edge.
        /// </summary>
        public void SetEdgeAlignment(int offset_mm, AlignmentTarget target)
        {
            CRevOffsetFieldVM offset = field(target);
            LockedAlignment = target == AlignmentTarget.Default ? AlignmentTarget.Center : target;
            offset.SetValueInternal(offset_mm + offset.Offset);
            UpdateOffsetFields();
        }

        /// <summary>
        /// Sets the two edges that are not locked from the locked one and the element's height;
        /// while the height is not known they stay as they are.
        /// </summary>
        public void UpdateOffsetFields()
        {
            int h, w;
            if (!m_space(out h, out w))
            {
                return;
            }
            double locked = field(LockedAlignment).ValueRelativeToOffset;
            double center = LockedAlignment == AlignmentTarget.Top ? locked - h : LockedAlignment == AlignmentTarget.Bottom ? locked + h : locked;
            TopOffset.SetValueInternal((int)Math.Round(center + h) + TopOffset.Offset);
            CenterOffset.SetValueInternal((int)Math.Round(center) + CenterOffset.Offset);
            BottomOffset.SetValueInternal((int)Math.Round(center - h) + BottomOffset.Offset);
        }

        private CRevOffsetFieldVM field(AlignmentTarget target)
        {
            return target == AlignmentTarget.Top ? TopOffset : target == AlignmentTarget.Bottom ? BottomOffset : CenterOffset;
        }

        private CRevOffsetFieldVM field(string errorText, AlignmentTarget target)
        {
            CRevOffsetFieldVM offset = new CRevOffsetFieldVM(errorText);
            offset.ValueChanged += (sender, args) =>
            {
                LockedAlignment = target;
                UpdateOffsetFields();
            };
            return offset;
        }

        private readonly AlignmentSpaceDelegate m_space;
    }
}
