/*
 * An exception carrying a resource name and two integer codes. It is built from a JSON reader's
 * path and, when the reader also reports job status, from that status's progress and total.
 */
using System;
using Newtonsoft.Json;

[Serializable]
internal sealed class CodedException : ProcessingException2
{
	private readonly int _code;
	private readonly int _subCode;
	private readonly string _resourceName;

	public CodedException(string message, string resourceName, int code, int subCode, Exception innerException) :
		base(message, innerException)
	{
		_resourceName = resourceName;
		_code = code;
		_subCode = subCode;
	}

	public int GetCode() => _code;

	public int GetSubCode() => _subCode;

	public string GetResourceName() => _resourceName;

	internal static CodedException Create(JsonReader reader, string message)
	{
		return Create(reader, message, null);
	}

	internal static CodedException Create(JsonReader reader, string message, Exception innerException)
	{
		// A reader that isn't a job status gives null here, which leads to zero codes.
		IJobStatus status = reader as IJobStatus;
		return Create(status, reader.Path, message, innerException);
	}

	internal static CodedException Create(IJobStatus status, string resourceName, string message, Exception innerException)
	{
		message = ErrorMessageBuilder.Build(status, resourceName, message);
		int code;
		int subCode;
		// Codes come from the status only once it is complete; a null or unfinished status yields
		// 0 and 0.
		if (status != null && status.IsComplete())
		{
			code = status.GetProgress();
			subCode = status.GetTotal();
		}
		else
		{
			code = 0;
			subCode = 0;
		}

		return new CodedException(message, resourceName, code, subCode, innerException);
	}
}
