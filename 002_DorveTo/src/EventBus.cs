using System;
using System.Threading.Tasks;

/// <summary>
/// The settings store: drawing settings and project settings by key, each readable as a stream that
/// starts with the stored value (or the default) and follows every change.
/// </summary>
internal interface EventBus
{
    void SetCache<TValue>(DrawingSettingKey key, TValue value);

    void SetCache(DrawingSettingKey key, string value);

    void SetCache<TValue>(SecondarySetting key, TValue value);

    void SetCache(SecondarySetting key, string value);

    IObservable<TValue> Cache<TValue>(DrawingSettingKey key, TValue defaultValue);

    IObservable<TValue> Cache<TValue>(SecondarySetting key, TValue defaultValue);

    Task RefreshAsync();
}
