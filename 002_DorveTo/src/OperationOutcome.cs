/*
 * Carries an operation's result: the tag, context, message and error are fixed at construction,
 * while the handled and retryable flags start false and callers can change them afterwards.
 */
using System;

internal sealed class OperationOutcome
{
	/// <summary>
	/// Stays false until SetHandled is called.
	/// </summary>
	private bool handled;

	private readonly Exception error;

	private readonly object tag;

	private readonly object context;

	private readonly string message;

	/// <summary>
	/// The constructor never sets this, so it changes only through SetRetryable.
	/// </summary>
	private bool retryable;

	internal OperationOutcome(object tag, object context, string message, Exception error)
	{
		this.tag = tag;
		this.context = context;
		this.error = error;
		this.message = message;
	}

	internal bool IsHandled()
	{
		return handled;
	}

	internal void SetHandled(bool value)
	{
		handled = value;
	}

	public Exception GetError()
	{
		return error;
	}

	public object GetTag()
	{
		return tag;
	}

	public object GetContext()
	{
		return context;
	}

	public string GetMessage()
	{
		return message;
	}

	public bool IsRetryable()
	{
		return retryable;
	}

	public void SetRetryable(bool value)
	{
		retryable = value;
	}
}
