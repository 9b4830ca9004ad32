/*
 * Keeps observable settings in sync with two backing stores: keys of one enum are read from and
 * written to a message-bus style store, and keys of the other to a project store. Each key label
 * gets a replaying subject plus an updater. The updater emits either a value just set or a fresh
 * read from the store, and falls back to the caller's default when the read fails. Setters write
 * the store first and then push the value through the matching updater. Constructor subscriptions
 * re-read the cached keys when the active id or store contents change; a project-name change
 * re-reads only the listed keys.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Newtonsoft.Json;

internal sealed class SyncedValueStore : EventBus
{
    private readonly IUserSession _operationgSystem;

    private readonly IMessageBus _applicationCache;

    private readonly IProjectBrowser _physicalCoordinateApplicationCache;

    /// <summary>
    /// Maps a primary label to its subject and updater; the subject is typed per key but stored as
    /// Object, so it is cast back on lookup.
    /// </summary>
    private readonly IDictionary<string, (Object Subject, Action<Boolean, Object> UpdateCache)> _cache =
        new Dictionary<string, (Object Subject, Action<Boolean, Object> UpdateCache)>();

    /// <summary>
    /// Same shape for secondary keys; it is filled by the secondary Cache overload and refreshed by
    /// the project store's observables.
    /// </summary>
    private readonly IDictionary<string, (Object Subject, Action<Boolean, Object> UpdateCache)> _physicalCache =
        new Dictionary<string, (Object Subject, Action<Boolean, Object> UpdateCache)>();

    public SyncedValueStore(IUserSession operationgSystem,
        IMessageBus applicationCache,
        IProjectBrowser physicalCoordinateApplicationCache)
    {
        _operationgSystem = operationgSystem;
        _applicationCache = applicationCache;
        _physicalCoordinateApplicationCache = physicalCoordinateApplicationCache;

        // The store subscriptions are made here, so the cached subjects follow later changes for
        // as long as this object is subscribed.
        SetupSharedSetting();
    }

    void EventBus.SetCache<TValue>(DrawingSettingKey key, TValue value) => this.SetCache(key, value);

    /// <summary>
    /// String values go to the non-generic overloads, which store the text as is; the generic
    /// overloads serialize other types to JSON.
    /// </summary>
    void EventBus.SetCache(DrawingSettingKey key, String value) => this.SetCache(key, value);

    void EventBus.SetCache<TValue>(SecondarySetting key, TValue value) => this.SetCache(key, value);

    void EventBus.SetCache(SecondarySetting key, String value) => this.SetCache(key, value);

    /// <summary>
    /// Returns one shared subject per key: the first call creates it, and later calls return the
    /// same instance cast to IObservable&lt;TValue&gt;. Every caller for a key must therefore use
    /// the first call's TValue or the cast throws, and a later defaultValue is ignored because the
    /// updater captured the first one.
    /// </summary>
    IObservable<TValue> EventBus.Cache<TValue>(DrawingSettingKey key, TValue defaultValue)
    {
        if (this._cache.TryGetValue(SettingLabels.PrimaryLabels[key], out var record) == true)
        {
            return (IObservable<TValue>) record.Subject;
        }

        // A ReplaySubject with a buffer of one replays the latest value to each new subscriber.
        var subject = new ReplaySubject<TValue>(1);
        this._cache.Add(SettingLabels.PrimaryLabels[key],
                        (subject, (update, value) =>
                        {
                            var success = true;
                            // Strings are read raw through the non-generic TryGetCache, which the
                            // compiler picks over the generic one for a String argument;
                            // Convert.ChangeType only turns that String back into TValue, which
                            // here is String.
                            if (typeof(TValue) == typeof(String))
                            {
                                String temp;

                                if (update) { temp = (String) value; }
                                else
                                {
                                    success = this.TryGetCache(key, out temp);
                                }

                                var newValue = (TValue) Convert.ChangeType(temp, typeof(TValue));
                                // A failed read emits defaultValue instead, so a missing key with
                                // a default of 5 emits 5.
                                if (success == false) { newValue = defaultValue; }

                                subject.OnNext(newValue);
                            }
                            else
                            {
                                TValue temp = default;

                                if (update) { temp = (TValue) value; }
                                else
                                {
                                    // Goes through JSON, so a present key whose text does not
                                    // deserialize counts as a failure and the default is emitted.
                                    success = this.TryGetCache(key, out temp);
                                }

                                var newValue = temp;
                                if (success == false) { newValue = defaultValue; }

                                subject.OnNext(newValue);
                            }
                        }));

        // The stored value, or the default when none is stored, is emitted at once so a new
        // subscriber receives a value without waiting for a set or refresh.
        this._cache[SettingLabels.PrimaryLabels[key]].UpdateCache(false, null);
        return subject;
    }

    /// <summary>
    /// Mirrors the primary overload, but is backed by the project store and _physicalCache.
    /// </summary>
    IObservable<TValue> EventBus.Cache<TValue>(SecondarySetting key, TValue defaultValue)
    {
        if (this._physicalCache.TryGetValue(SettingLabels.SecondaryLabels[key], out var record) == true)
        {
            return (IObservable<TValue>) record.Subject;
        }

        var subject = new ReplaySubject<TValue>(1);
        this._physicalCache.Add(SettingLabels.SecondaryLabels[key],
                                (subject, (update, value) =>
                                {
                                    var success = true;
                                    if (typeof(TValue) == typeof(String))
                                    {
                                        String temp;

                                        if (update) { temp = (String) value; }
                                        else
                                        {
                                            success = this.TryGetCache(key, out temp);
                                        }

                                        var newValue = (TValue) Convert.ChangeType(temp, typeof(TValue));
                                        if (success == false) { newValue = defaultValue; }

                                        subject.OnNext(newValue);
                                    }
                                    else
                                    {
                                        TValue temp = default;

                                        if (update) { temp = (TValue) value; }
                                        else
                                        {
                                            success = this.TryGetCache(key, out temp);
                                        }

                                        var newValue = temp;
                                        if (success == false) { newValue = defaultValue; }

                                        subject.OnNext(newValue);
                                    }
                                }));

        this._physicalCache[SettingLabels.SecondaryLabels[key]].UpdateCache(false, null);
        return subject;
    }

    /// <summary>
    /// Only the project store is refreshed; the message-bus store has no refresh here.
    /// </summary>
    async Task EventBus.RefreshAsync() => await this._physicalCoordinateApplicationCache.RefreshAsync();

    /// <summary>
    /// A missing key returns false; a stored null gives default with true; JSON that fails to
    /// deserialize is logged and returns false. For example, the text abc read as Int32 throws, is
    /// logged, and the subject then emits its default.
    /// </summary>
    private Boolean TryGetCache<TValue>(DrawingSettingKey key, out TValue value)
    {
        var primaryKey = SettingLabels.PrimaryLabels[key];
        if (this._applicationCache.TryGetValue(primaryKey, out var data) == false)
        {
            value = default;
            return false;
        }

        var success = true;

        try
        {
            if (data != null)
            {
                var temp = JsonConvert.DeserializeObject<TValue>(data);

                value = temp;
            }
            else
            {
                value = default;
            }
        }
        catch (Exception e)
        {
            ExceptionReporter.LogError(e, false);
            value = default;
            success = false;
        }

        return success;
    }

    /// <summary>
    /// Serializes to JSON before storing, then pushes the original value, not the JSON, to an
    /// existing subject; a key that was never subscribed is only stored.
    /// </summary>
    private void SetCache<TValue>(DrawingSettingKey key, TValue value)
    {
        var json = JsonConvert.SerializeObject(value);
        var primaryKey = SettingLabels.PrimaryLabels[key];
        this._applicationCache.SetValue(primaryKey, json);

        if (this._cache.TryGetValue(primaryKey, out var record))
        {
            record.UpdateCache(true, value);
        }
    }

    /// <summary>
    /// Returns the stored text unchanged, without JSON decoding.
    /// </summary>
    private Boolean TryGetCache(DrawingSettingKey key, out String value)
    {
        var primaryKey = SettingLabels.PrimaryLabels[key];

        return this._applicationCache.TryGetValue(primaryKey, out value);
    }

    private void SetCache(DrawingSettingKey key, String value)
    {
        var primaryKey = SettingLabels.PrimaryLabels[key];
        if (this._physicalCoordinateApplicationCache.TryResolvePath(primaryKey, out var current) == false ||
            value != current)
        {
            this._applicationCache.SetValue(primaryKey, value);

            if (this._cache.TryGetValue(primaryKey, out var record))
            {
                record.UpdateCache(true, value);
            }
        }
    }

    /// <summary>
    /// value is set to default up front, so the early return on a missing path still leaves it
    /// assigned.
    /// </summary>
    private Boolean TryGetCache<TValue>(SecondarySetting key, out TValue value)
    {
        value = default;
        var primaryKey = SettingLabels.SecondaryLabels[key];
        if (this._physicalCoordinateApplicationCache.TryResolvePath(primaryKey, out var data) == false)
        {
            return false;
        }

        var success = true;

        try
        {
            var temp = JsonConvert.DeserializeObject<TValue>(data);
            value = temp;
        }
        catch (Exception e)
        {
            ExceptionReporter.LogError(e, false);
            value = default;
            success = false;
        }

        return success;
    }

    /// <summary>
    /// The project store's RenameProject call serves as its write, taking the label and the JSON
    /// text; an existing subject then gets the unencoded value.
    /// </summary>
    private void SetCache<TValue>(SecondarySetting key, TValue value)
    {
        var json = JsonConvert.SerializeObject(value);
        var primaryKey = SettingLabels.SecondaryLabels[key];
        this._physicalCoordinateApplicationCache.RenameProject(primaryKey, json);

        if (this._physicalCache.TryGetValue(primaryKey, out var record))
        {
            record.UpdateCache(true, value);
        }
    }

    private Boolean TryGetCache(SecondarySetting key, out String value)
    {
        var primaryKey = SettingLabels.SecondaryLabels[key];

        return this._physicalCoordinateApplicationCache.TryResolvePath(primaryKey, out value);
    }

    /// <summary>
    /// The write and the notification happen only when the path is missing or holds different text,
    /// so setting an unchanged value emits nothing.
    /// </summary>
    private void SetCache(SecondarySetting key, String value)
    {
        var primaryKey = SettingLabels.SecondaryLabels[key];
        if (this._physicalCoordinateApplicationCache.TryResolvePath(primaryKey, out var current) == false ||
            value != current)
        {
            this._physicalCoordinateApplicationCache.RenameProject(primaryKey, value);

            if (this._physicalCache.TryGetValue(primaryKey, out var record))
            {
                record.UpdateCache(true, value);
            }
        }
    }

    /// <summary>
    /// Wires the stores to the cached subjects; an updater called with false re-reads its store, so
    /// each subject emits the current stored value or its default.
    /// </summary>
    private void SetupSharedSetting()
    {
        this._operationgSystem.ObserveActiveId().Subscribe(activeId =>
                                                           {
                                                               // The message-bus store gets the new id before the
                                                               // primary updaters re-read it; the project store's
                                                               // selection follows after.
                                                               this._applicationCache.SetActiveId(activeId);
                                                               foreach (var (_, updater) in this._cache.Values)
                                                               {
                                                                   updater(false, null);
                                                               }

                                                               this._physicalCoordinateApplicationCache
                                                                   .SelectProject(activeId);
                                                           });

        // Any update signal from the message-bus store re-emits every primary key, whatever
        // changed.
        this._applicationCache.Updates().Subscribe(__ =>
                                                   {
                                                       foreach (var (_, updater) in this._cache.Values)
                                                       {
                                                           updater(false, null);
                                                       }
                                                   });

        this._physicalCoordinateApplicationCache.ObserveRecentProjects().Subscribe(__ =>
                                                              {
                                                                  foreach (var (_, updater) in this._physicalCache.Values)
                                                                  {
                                                                      updater(false, null);
                                                                  }
                                                              });

        // Only labels that appear in the reported name list and already have a subject are
        // re-read; names without a subject are ignored.
        this._physicalCoordinateApplicationCache.ObserveProjectNames()
            .Subscribe(settingJsonFileNames =>
                       {
                           foreach (var fileName in settingJsonFileNames)
                           {
                               if (this._physicalCache.ContainsKey(fileName) == true)
                               {
                                   this._physicalCache[fileName].UpdateCache(false, null);
                               }
                           }
                       });
    }
}
