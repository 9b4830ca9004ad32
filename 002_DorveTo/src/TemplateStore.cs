/*
 * Keeps the project templates and the selected template, stored as two settings on the event bus,
 * and exposes both as BehaviorSubject streams. Repository calls change the in-memory dictionary or
 * selected template and then write the matching setting. The streams are pushed only from the two
 * setting handlers, which rebuild state from the delivered values. If a selected id arrives before
 * the template list contains it, it is held in loadingGuid and resolved by the next list update.
 * Names stay unique without regard to case, using a numeric suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Logic.Contract.Material;
using DorveTo.Core.Engine.Logic.Contract.ProjectTemplate;

internal sealed class TemplateStore : IItemRepository
{
    private readonly EventBus eventBus;

    private readonly IObservable<IDictionary<Guid, SurveyProfile>> templatesObservable;

    private readonly IObservable<SurveyProfile> selectedTemplateObservable;

    private readonly ISubject<IDictionary<Guid, SurveyProfile>> dictionarySubject;

    private readonly ISubject<SurveyProfile> projectTemplateSubject;

    private IDictionary<Guid, SurveyProfile> templates;

    private SurveyProfile template;

    /// <summary>
    /// Holds a selected id that was not yet in the dictionary when its setting arrived. The next
    /// collection update resolves it, to that template or to null, and then clears it.
    /// </summary>
    private Guid? loadingGuid;

    /// <summary>
    /// The templates and the selected template id are kept as settings; each change of either
    /// setting comes back through the settings handlers below.
    /// </summary>
    public TemplateStore(EventBus eventBus)
    {
        this.eventBus = eventBus;
        this.templates = new Dictionary<Guid, SurveyProfile>();
        this.dictionarySubject = new BehaviorSubject<IDictionary<Guid, SurveyProfile>>(this.templates);
        this.projectTemplateSubject = new BehaviorSubject<SurveyProfile>(null);
        this.templatesObservable = this.dictionarySubject;
        this.selectedTemplateObservable = this.projectTemplateSubject;
        // The template list is handled as DTOs, and the selection as a Guid, where Guid.Empty
        // means no selection.
        this.eventBus.Cache(SecondarySetting.ProjectTemplates, new List<ProjectTemplateDto>()).Subscribe(this.OnCollectionChanged);
        this.eventBus.Cache(SecondarySetting.SelectedProjectTemplate, Guid.Empty).Subscribe(this.OnSelectionChanged);
    }

    IObservable<IDictionary<Guid, SurveyProfile>> IItemRepository.ItemsStream()
    {
        return this.templatesObservable;
    }

    IObservable<SurveyProfile> IItemRepository.SelectedItemStream()
    {
        return this.selectedTemplateObservable;
    }

    void IItemRepository.Select(Guid? item)
    {
        // A null id and Guid.Empty both clear the selection. An unknown id is ignored, and no
        // setting is written.
        if (item.HasValue && item.Value != Guid.Empty)
        {
            if (!this.templates.ContainsKey(item.Value))
            {
                return;
            }
            this.template = this.templates[item.Value];
        }
        else
        {
            this.template = null;
        }
        this.OnSelectionChanged();
    }

    SurveyProfile IItemRepository.CreateItem(string name, IReadOnlyList<string> layers, Color undefinedMaterialColor, string currencySymbol, bool showMaterialFill, IReadOnlyList<Material> materials)
    {
        var b = Guid.NewGuid();
        // The name is made unique before adding. The collection setting is written before the
        // selection setting, so the new id is already in the stored list when its selection
        // arrives.
        var c = new SurveyProfile(this.UpdateName(name, b), b, layers, undefinedMaterialColor, currencySymbol, showMaterialFill, materials);
        this.templates.Add(b, c);
        this.OnCollectionChanged();
        this.template = c;
        this.OnSelectionChanged();
        return c;
    }

    SurveyProfile IItemRepository.GetItem(Guid id)
    {
        if (!this.templates.ContainsKey(id))
        {
            return null;
        }
        return this.templates[id];
    }

    void IItemRepository.Rename(Guid id, string value)
    {
        if (!this.templates.ContainsKey(id) || string.IsNullOrEmpty(value))
        {
            return;
        }
        // UpdateName skips this id's own entry, so renaming to its current name, or to a change of
        // case only, keeps the name without a suffix.
        value = this.UpdateName(value, id);
        SurveyProfile a = this.templates[id];
        // The rebuilt profile takes its show-material-fill value from IsPrimary, the same value
        // Translate writes into ShowMaterialFill.
        SurveyProfile b = new SurveyProfile(value, a.GetId(), a.Layers, a.UndefinedMaterialColor, a.CurrencySymbol, a.IsPrimary(), a.Materials);
        this.templates[id] = b;
        this.OnCollectionChanged();
    }

    void IItemRepository.Delete(Guid id)
    {
        if (!this.templates.ContainsKey(id))
        {
            return;
        }
        SurveyProfile a = this.template;
        var isSelected = a != null && a.GetId() == id;
        // If the deleted template is selected, the empty selection is written first, while the
        // template is still in the stored list, and then the list without it.
        if (isSelected)
        {
            this.template = null;
            this.OnSelectionChanged();
        }
        this.templates.Remove(id);
        this.OnCollectionChanged();
    }

    /// <summary>
    /// Turns a profile into the DTO form kept in the settings, copying each material field by
    /// field.
    /// </summary>
    private static ProjectTemplateDto Translate(SurveyProfile template)
    {
        var b = new List<MaterialDto>();
        foreach (Material material in template.Materials)
        {
            var d = new MaterialDto()
                        {
                            Color = material.Color,
                            Density = material.Density,
                            EnableDensity = material.EnableDensity,
                            EnablePrice = material.EnablePrice,
                            Name = material.Name,
                            Price = material.Price
                        };
            b.Add(d);
        }
        return new ProjectTemplateDto()
        {
            CurrencySymbol = template.CurrencySymbol,
            ShowMaterialFill = template.IsPrimary(),
            Id = template.GetId(),
            Layers = template.Layers.ToList(),
            Materials = b,
            Name = template.Name,
            UndefinedMaterialColor = template.UndefinedMaterialColor
        };
    }

    /// <summary>
    /// The reverse of the other Translate: it builds a profile from a stored DTO. The materials are
    /// rebuilt through the Material constructor.
    /// </summary>
    private static SurveyProfile Translate(ProjectTemplateDto dto)
    {
        var b = new List<Material>();
        foreach (var q in dto.Materials)
        {
            var d = new Material(q.Name, q.EnableDensity, q.Density, q.EnablePrice, q.Price, q.Color);
            b.Add(d);
        }

        return new SurveyProfile(dto.Name, dto.Id, dto.Layers, dto.UndefinedMaterialColor, dto.CurrencySymbol, dto.ShowMaterialFill, b);
    }

    private string UpdateName(string name, Guid id)
    {
        var a = new NameMatcher()
                    {
                        targetId = id,
                        name = name
                    };
        var b = 1;
        // Each try adds the suffix to the original name, not to the last try. For example, "Plan"
        // with "Plan" and "plan 1" taken tries "Plan 1" and then returns "Plan 2".
        while (this.templates.Any(a.ConflictsWithName))
        {
            a.name = name + string.Format(" {0}", b);
            b++;
        }

        return a.name;
    }

    /// <summary>
    /// Builds a fresh dictionary instead of editing the current one, then publishes it. Two DTOs
    /// with the same Id make Dictionary.Add throw.
    /// </summary>
    private void OnCollectionChanged(List<ProjectTemplateDto> templates)
    {
        var a = new Dictionary<Guid, SurveyProfile>();
        foreach (ProjectTemplateDto dto in templates)
        {
            SurveyProfile b = TemplateStore.Translate(dto);
            a.Add(b.GetId(), b);
        }

        this.templates = a;
        this.dictionarySubject.OnNext(this.templates);
        // A selection delivered before its template existed is settled here. Null is published if
        // the id is still missing, so subscribers are not left waiting.
        if (this.loadingGuid.HasValue)
        {
            if (this.templates.ContainsKey(this.loadingGuid.Value))
            {
                this.template = this.templates[this.loadingGuid.Value];
            }
            else
            {
                this.template = null;
            }

            this.loadingGuid = null;
            this.projectTemplateSubject.OnNext(this.template);
        }
    }

    private void OnSelectionChanged(Guid item)
    {
        if (item == Guid.Empty)
        {
            this.template = null;
            this.projectTemplateSubject.OnNext(this.template);
            return;
        }
        if (this.templates.ContainsKey(item))
        {
            this.template = this.templates[item];
            this.projectTemplateSubject.OnNext(this.template);
            return;
        }
        // Unknown id: nothing is published yet. The id waits until the template list includes it.
        this.loadingGuid = item;
    }

    /// <summary>
    /// Writes the selected id, or Guid.Empty when nothing is selected, back to the setting. It does
    /// not push to the stream directly.
    /// </summary>
    private void OnSelectionChanged()
    {
        var guid = this.template?.GetId() ?? Guid.Empty;
        this.eventBus.SetCache(SecondarySetting.SelectedProjectTemplate, guid);
    }

    /// <summary>
    /// Saves the whole dictionary as a DTO list. The dictionary stream is updated only when the
    /// setting handler above receives the list.
    /// </summary>
    private void OnCollectionChanged()
    {
        var a = new List<ProjectTemplateDto>();
        foreach (SurveyProfile template in this.templates.Values)
        {
            ProjectTemplateDto d = TemplateStore.Translate(template);
            a.Add(d);
        }
        this.eventBus.SetCache(SecondarySetting.ProjectTemplates, a);
    }

    /// <summary>
    /// Holds the id and candidate name for the conflict test that UpdateName passes to Any.
    /// </summary>
    private sealed class NameMatcher
    {
        public Guid targetId;

        public string name;

        internal bool ConflictsWithName(KeyValuePair<Guid, SurveyProfile> entry)
        {
            // The entry being renamed never conflicts with itself.
            if (entry.Key == this.targetId)
            {
                return false;
            }
            return entry.Value.Name.Equals(this.name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
