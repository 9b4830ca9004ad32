using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace DorveTo.Tests.ModelB
{
    /// <summary>Settings held in memory: each key replays its last value to new subscribers.</summary>
    internal sealed class SettingsInMemory : EventBus
    {
        private readonly Dictionary<object, BehaviorSubject<object>> _values = new Dictionary<object, BehaviorSubject<object>>();

        public void SetCache<TValue>(DrawingSettingKey key, TValue value) => Subject(key).OnNext(value);

        public void SetCache(DrawingSettingKey key, string value) => Subject(key).OnNext(value);

        public void SetCache<TValue>(SecondarySetting key, TValue value) => Subject(key).OnNext(value);

        public void SetCache(SecondarySetting key, string value) => Subject(key).OnNext(value);

        public IObservable<TValue> Cache<TValue>(DrawingSettingKey key, TValue defaultValue) => Read(key, defaultValue);

        public IObservable<TValue> Cache<TValue>(SecondarySetting key, TValue defaultValue) => Read(key, defaultValue);

        public Task RefreshAsync() => Task.CompletedTask;

        private IObservable<TValue> Read<TValue>(object key, TValue defaultValue) => Subject(key).Select(value => value == null ? defaultValue : (TValue)value);

        private BehaviorSubject<object> Subject(object key)
        {
            if (!_values.TryGetValue(key, out var subject))
            {
                subject = new BehaviorSubject<object>(null);
                _values.Add(key, subject);
            }

            return subject;
        }
    }
}
