/*
 * Exposes collections of bookmarks, notes, tags, attachments and history, plus a Bounds summary.
 * The catalog can be cleared, and flags can be toggled per Style2.
 */
using System.Collections.Generic;

internal interface IEntityCatalog
{
    ICollection<ScaledPoint> GetBookmarks();
    IEnumerable<IntTriple> GetNotes();
    ICollection<NodeStorage> GetTags();
    ICollection<DataInfo> GetAttachments();
    IList<Point2D4> GetHistory();
    Bounds GetSummary();
    void Clear();
    void SetFlag(Style2 style, bool enabled);
}
