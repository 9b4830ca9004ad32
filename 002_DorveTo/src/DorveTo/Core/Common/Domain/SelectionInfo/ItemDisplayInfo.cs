/*
 * Serializable payload for an info box: a caption, its list of records, and whether the info can
 * be recalculated.
 */
using System;
using System.Collections.Generic;

namespace DorveTo.Core.Common.Domain.SelectionInfo
{
    [Serializable]
    internal class ItemDisplayInfo
    {
        public string InfoBoxCaption { get; set; }

        public List<ItemInfoRecord> InfoRecords { get; set; }

        public bool CanRecalculateInfo { get; set; }
    }
}
