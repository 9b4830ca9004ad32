using System;
using System.Collections.Generic;

/// <summary>
/// Groups always hold a count of 1; consecutive items share one entry whose count grows.
/// </summary>
internal sealed class ScopeStack
{
	private enum EntryKind
	{
		Group = 0,
		Item = 1
	}

	private sealed class StackEntry
	{
		private int count;

		private EntryKind kind;

		public int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}

		public EntryKind GetKind()
		{
			return kind;
		}

		public void SetKind(EntryKind value)
		{
			kind = value;
		}

		public static StackEntry CreateGroup()
		{
			StackEntry obj = new StackEntry();
			obj.SetKind(EntryKind.Group);
			return obj;
		}

		public static StackEntry CreateItem()
		{
			StackEntry obj = new StackEntry();
			obj.SetKind(EntryKind.Item);
			return obj;
		}

		private StackEntry()
		{
			Count = 1;
		}
	}

	private readonly List<StackEntry> entries = new List<StackEntry>();

	public ScopeStack()
	{
	}

	private int GetDepth()
	{
		return entries.Count;
	}

	public void PushGroup()
	{
		entries.Add(StackEntry.CreateGroup());
	}

	public void PushOrIncrement()
	{
		StackEntry entry = GetTop();
		// A new item entry starts above a group, so items never merge across a group boundary.
		if (entry == null || entry.GetKind() == EntryKind.Group)
		{
			entries.Add(StackEntry.CreateItem());
		}
		else if (entry.GetKind() == EntryKind.Item)
		{
			entry.Count = entry.Count + 1;
		}
	}

	public int GetTopCount()
	{
		StackEntry entry = GetTop();
		if (entry != null)
		{
			return entry.Count;
		}
		return 0;
	}

	public void Decrement()
	{
		StackEntry entry = GetTop();
		if (entry == null)
		{
			return;
		}
		// Counts stay at least 1 through these methods, so this guards against a zeroed entry.
		if (entry.Count < 1)
		{
			throw new InvalidOperationException(StringResolver.ResolveString(-1973147774));
		}
		if (entry.GetKind() == EntryKind.Group)
		{
			Pop();
		}
		else if (entry.GetKind() == EntryKind.Item)
		{
			// An item at count 1 is removed instead of dropping to 0, keeping the Pop
			// precondition.
			if (entry.Count == 1)
			{
				Pop();
			}
			else if (entry.Count > 1)
			{
				entry.Count--;
			}
		}
	}

	public void Clear()
	{
		entries.Clear();
	}

	private StackEntry GetTop()
	{
		int num = GetDepth();
		if (num == 0)
		{
			return null;
		}
		return entries[num - 1];
	}

	private void Pop()
	{
		StackEntry entry = GetTop();
		if (entry == null)
		{
			return;
		}
		// Pop only removes an entry whose count is exactly 1; any other count throws.
		if (entry.Count == 1)
		{
			int num = GetDepth();
			if (num != 0)
			{
				entries.RemoveAt(num - 1);
			}
			return;
		}
		throw new InvalidOperationException(StringResolver.ResolveString(-1973147807));
	}
}
