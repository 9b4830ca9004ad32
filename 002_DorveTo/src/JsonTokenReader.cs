using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class JsonTokenReader : JsonReader, IJobStatus
{
    #region Async

    private async Task<bool> ReadQuotedNameAsync(CancellationToken cancellationToken)
    {
        char firstChar = this._chars[this._charPos];
        char quoteChar;
        if (firstChar == '"' || firstChar == '\'')
        {
            this._charPos++;
            quoteChar = firstChar;
            this.ShiftBufferIfNeeded();
            await this.ReadStringIntoBufferAsync(quoteChar, cancellationToken).ConfigureAwait(false);
        }
        else if (this.ValidIdentifierChar(firstChar))
        {
            quoteChar = '\0';
            this.ShiftBufferIfNeeded();
            await this.ParseUnquotedPropertyAsync(cancellationToken).ConfigureAwait(false);
        }
        else
        {
            throw CodedException.Create(this, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973369614), CultureInfo.InvariantCulture, this._chars[this._charPos]));
        }

        string propertyName;
        if (this.GetPropertyNameTable() != null)
        {
            propertyName = this.GetPropertyNameTable().Get(this._stringReference.GetChars(), this._stringReference.GetStartIndex(), this._stringReference.GetLength());
            if (propertyName == null)
            {
                propertyName = this._stringReference.ToString();
            }
        }
        else
        {
            propertyName = this._stringReference.ToString();
        }

        await this.EatWhitespaceAsync(cancellationToken).ConfigureAwait(false);

        if (this._chars[this._charPos] != ':')
        {
            throw CodedException.Create(this, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973369696), CultureInfo.InvariantCulture, this._chars[this._charPos]));
        }

        this._charPos++;
        this.SetToken(Microsoft.Identity.Json.JsonToken.PropertyName, propertyName);
        this._quoteChar = quoteChar;
        this.ClearRecentString();
        return true;
    }

    private async Task<object> ReadObjectValueAsync(TokenKind kind, CancellationToken cancellationToken)
    {
        TokenKind readKind = kind;
        bool matched = await this.MatchLiteralAsync(TraceFormatter.ObjectValueLiteral, cancellationToken).ConfigureAwait(false);
        return this.CreateObjectValue(readKind, matched);
    }

    internal async Task<DateTimeOffset?> DoReadAsDateTimeOffsetAsync(CancellationToken cancellationToken)
    {
        return (DateTimeOffset?)await this.ReadStringValueAsync(TokenKind.ReadAsDateTimeOffset, cancellationToken).ConfigureAwait(false);
    }

    internal async Task<string> DoReadAsStringAsync(CancellationToken cancellationToken)
    {
        return (string)await this.ReadStringValueAsync(TokenKind.ReadAsString, cancellationToken).ConfigureAwait(false);
    }

    internal async Task<int?> DoReadAsInt32Async(CancellationToken cancellationToken)
    {
        return (int?)await this.ReadNumberValueAsync(TokenKind.ReadAsInt32, cancellationToken).ConfigureAwait(false);
    }

    private async Task<object> ReadBoolValueAsync(TokenKind kind, CancellationToken cancellationToken)
    {
        TokenKind readKind = kind;
        bool matched = await this.MatchLiteralAsync(TraceFormatter.BoolValueLiteral, cancellationToken).ConfigureAwait(false);
        return this.CreateBoolValue(readKind, matched);
    }

    #endregion
}
