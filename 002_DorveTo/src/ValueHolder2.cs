using System;

internal sealed class ValueHolder2<T> : CacheEntryBase
{
	private readonly T value;

	public ValueHolder2(T value, Nullable<CacheKey> first, Nullable<CacheKey> second) : base(first, second)
	{
		this.value = value;
	}

	public T Value
	{
		get
		{
			return this.value;
		}
	}
}
