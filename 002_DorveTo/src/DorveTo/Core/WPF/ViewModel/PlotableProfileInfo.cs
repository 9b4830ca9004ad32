/*
 * Immutable data carriers for plotting profile lines. PlotableProfileInfo bundles the line items
 * with a ResetToOverview flag. Each PlotableProfileLineItem carries one state's id, name, colour
 * and frame data, plus whether it may be removed.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.WPF.ViewModel
{
    public class PlotableProfileInfo
    {
        private readonly bool resetToOverview;
        private readonly IReadOnlyList<PlotableProfileLineItem> profiles;

        /// <summary>
        /// Both values are kept as passed, with no null check and no copy of the list.
        /// </summary>
        public PlotableProfileInfo(bool resetToOverview, IReadOnlyList<PlotableProfileLineItem> profiles)
        {
            this.resetToOverview = resetToOverview;
            this.profiles = profiles;
        }

        public bool ResetToOverview => this.resetToOverview;
        public IReadOnlyList<PlotableProfileLineItem> Profiles => this.profiles;
    }

    public class PlotableProfileLineItem
    {
        private readonly int stateId;
        private readonly string stateName;
        private readonly Color color;
        private readonly ReadOnlyFrameList profile;
        private readonly bool allowRemove;

        /// <summary>
        /// The label argument becomes StateName; all values are fixed at construction, with no
        /// validation.
        /// </summary>
        public PlotableProfileLineItem(int stateId, string label, Color color, ReadOnlyFrameList profile, bool allowRemove)
        {
            this.stateId = stateId;
            this.stateName = label;
            this.color = color;
            this.profile = profile;
            this.allowRemove = allowRemove;
        }

        public int StateId => this.stateId;
        public string StateName => this.stateName;
        public Color Color => this.color;
        public ReadOnlyFrameList Profile => this.profile;
        public bool AllowRemove => this.allowRemove;
    }
}
