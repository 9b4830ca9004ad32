/// <summary>
/// Mutable holder of sequence counters for one source; no relation among last, next and limit is
/// enforced here.
/// </summary>
public sealed class SequenceState
{
	private readonly SourceHandle _source;

	private long _lastSequence;

	private long _nextSequence;

	private long _sequenceLimit;

	public SequenceState(SourceHandle source)
	{
		_source = source;
	}

	public SourceHandle GetSource()
	{
		return _source;
	}

	public long GetLastSequence()
	{
		return _lastSequence;
	}

	public void SetLastSequence(long value)
	{
		_lastSequence = value;
	}

	public long GetNextSequence()
	{
		return _nextSequence;
	}

	public void SetNextSequence(long value)
	{
		_nextSequence = value;
	}

	public long GetSequenceLimit()
	{
		return _sequenceLimit;
	}

	public void SetSequenceLimit(long value)
	{
		_sequenceLimit = value;
	}
}
