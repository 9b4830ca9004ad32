/*
 * Serializable response holding warning and error lists. Both stay null until set, and each setter
 * keeps the given list reference instead of copying it.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Validation;

[Serializable]
internal sealed class ValidationDetails : ValidatedResponse
{
	private IReadOnlyList<string> _warnings;
	private IReadOnlyList<string> _errors;

	public IReadOnlyList<string> GetWarnings() => _warnings;

	public void SetWarnings(IReadOnlyList<string> warnings)
	{
		_warnings = warnings;
	}

	public IReadOnlyList<string> GetErrors() => _errors;

	public void SetErrors(IReadOnlyList<string> errors)
	{
		_errors = errors;
	}
}
