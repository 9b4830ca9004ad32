/// <summary>
/// Event-handler style callback that receives the sender and CacheEntryEventArgs.
/// </summary>
delegate void SubscriptionCallback(object sender, CacheEntryEventArgs args);
