/*
 * Serializable processing exception that carries a detail string, an error code and a position
 * along with its message and inner exception, all fixed at construction.
 */
using System;

[Serializable]
internal sealed class ParseFailedException : ProcessingException2
{
  private readonly int errorCode;
  private readonly int position;
  private readonly string detail;

  internal ParseFailedException(string message, Exception innerException, string detail, int errorCode, int position)
    : base(message, innerException)
  {
    this.detail = detail;
    this.errorCode = errorCode;
    this.position = position;
  }

  public int GetErrorCode()
  {
    return this.errorCode;
  }

  public int GetPosition()
  {
    return this.position;
  }

  public string GetDetail()
  {
    return this.detail;
  }
}
