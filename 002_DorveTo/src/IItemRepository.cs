/*
 * Stores SurveyProfile items keyed by Guid, streams the full dictionary and the selected item, and
 * creates, renames or deletes items.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;

internal interface IItemRepository
{
    IObservable<IDictionary<Guid, SurveyProfile>> ItemsStream();
    IObservable<SurveyProfile> SelectedItemStream();
    void Select(Guid? id);
    /// <summary>
    /// Takes every field of a new profile in one call, including tags, colour, default flag and
    /// materials.
    /// </summary>
    SurveyProfile CreateItem(string name, IReadOnlyList<string> tags, Color color, string description, bool isDefault, IReadOnlyList<Material> materials);
    SurveyProfile GetItem(Guid id);
    void Rename(Guid id, string name);
    void Delete(Guid id);
}
