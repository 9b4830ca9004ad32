using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Encodes bytes to base64 in chunks of 57 input bytes, so each full chunk yields one 76-character
/// run; up to two trailing bytes are held back so runs never carry padding mid-stream.
/// </summary>
internal sealed class Base64StreamWriter
{
    private readonly TextWriter writer;
    private byte[] leftOverBytes;
    private int leftOverCount;
    private readonly char[] lineChars;

    public Base64StreamWriter(TextWriter writer)
    {
        // 76 chars is the output of one 57-byte chunk (57 / 3 * 4 = 76), the largest any single
        // conversion here produces.
        this.lineChars = new char[76];
        ArgumentGuard.NotNull(writer, StringResolver.ResolveString(-1973364709));
        this.writer = writer;
    }

    private void ValidateArguments(byte[] bytes, int offset, int num)
    {
        if (bytes == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973194180));
        if (offset < 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973193789));
        if (num < 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973193770));
        if (num > bytes.Length - offset)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973193763));
    }

    public void Write(byte[] bytes, int offset, int num)
    {
        this.ValidateArguments(bytes, offset, num);
        if (this.leftOverCount > 0)
        {
            // Tops up the held-back bytes to a full triple; if the input runs out first, nothing
            // is written and the bytes wait for the next call.
            if (this.FulfillFromLeftOver(bytes, ref offset, ref num))
                return;
            // The top-up filled all three slots, so this always encodes exactly 3 bytes into 4
            // chars with no padding.
            int chars = Convert.ToBase64CharArray(this.leftOverBytes, 0, 3, this.lineChars, 0);
            this.WriteChars(this.lineChars, 0, chars);
        }
        // Must run before the chunk loop: it trims num to a multiple of 3 so only unpadded groups
        // are encoded now. Example: num 100 leaves 1 byte held and encodes 99 as 57 + 42.
        this.StoreLeftOverBytes(bytes, offset, ref num);
        int num1 = offset + num;
        int length = 57;
        for (; offset < num1; offset += length)
        {
            // The last chunk may be shorter than 57 but is still a multiple of 3, so it needs no
            // padding.
            if (offset + length > num1)
                length = num1 - offset;
            int chars = Convert.ToBase64CharArray(bytes, offset, length, this.lineChars, 0);
            this.WriteChars(this.lineChars, 0, chars);
        }
    }

    /// <summary>
    /// Keeps the final num % 3 bytes (0 to 2) and always resets leftOverCount, including to 0 when
    /// nothing is held.
    /// </summary>
    private void StoreLeftOverBytes(byte[] bytes, int offset, ref int num)
    {
        int num1 = num % 3;
        if (num1 > 0)
        {
            num -= num1;
            if (this.leftOverBytes == null)
                this.leftOverBytes = new byte[3];
            for (int index = 0; index < num1; ++index)
                this.leftOverBytes[index] = bytes[offset + num + index];
        }
        this.leftOverCount = num1;
    }

    /// <summary>
    /// Returns true only when all input was consumed and fewer than 3 bytes are held; offset and
    /// num are advanced past the bytes taken.
    /// </summary>
    private bool FulfillFromLeftOver(byte[] bytes, ref int offset, ref int num)
    {
        int num1;
        for (num1 = this.leftOverCount; num1 < 3 && num > 0;)
        {
            this.leftOverBytes[num1] = bytes[offset];
            --num;
            ++num1;
            ++offset;
        }
        if (num == 0 && num1 < 3)
        {
            this.leftOverCount = num1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Emits the held 1 or 2 bytes with '=' padding; call only at the end of the data, since
    /// padding mid-stream ends the base64 text.
    /// </summary>
    public void Flush()
    {
        if (this.leftOverCount <= 0)
            return;
        int chars = Convert.ToBase64CharArray(this.leftOverBytes, 0, this.leftOverCount, this.lineChars, 0);
        this.WriteChars(this.lineChars, 0, chars);
        this.leftOverCount = 0;
    }

    private void WriteChars(char[] array, int index, int count)
    {
        this.writer.Write(array, index, count);
    }

    /// <summary>
    /// Same steps as Write, awaiting each run; held-back state is shared with Write, so calls must
    /// not overlap.
    /// </summary>
    public async Task WriteAsync(byte[] bytes, int offset, int num, CancellationToken cancellationToken)
    {
        this.ValidateArguments(bytes, offset, num);
        if (this.leftOverCount > 0)
        {
            if (this.FulfillFromLeftOver(bytes, ref offset, ref num))
                return;
            int arraySize = Convert.ToBase64CharArray(this.leftOverBytes, 0, 3, this.lineChars, 0);
            await this.WriteCharsAsync(this.lineChars, 0, arraySize, cancellationToken).ConfigureAwait(false);
        }
        this.StoreLeftOverBytes(bytes, offset, ref num);
        int num1 = offset + num;
        int length = 57;
        for (; offset < num1; offset += length)
        {
            if (offset + length > num1)
                length = num1 - offset;
            int chars = Convert.ToBase64CharArray(bytes, offset, length, this.lineChars, 0);
            await this.WriteCharsAsync(this.lineChars, 0, chars, cancellationToken).ConfigureAwait(false);
        }
    }

    private Task WriteCharsAsync(char[] array, int index, int count, CancellationToken cancellationToken)
    {
        return TaskExtensions2.WriteBufferAsync(this.writer, array, index, count, cancellationToken);
    }

    public Task FlushAsync(CancellationToken cancellationToken)
    {
        // Checked before the held bytes are consumed, so a cancelled flush leaves them in place
        // for a later flush.
        if (cancellationToken.IsCancellationRequested)
            return TaskExtensions2.CreateCancelledTask(cancellationToken);
        if (this.leftOverCount > 0)
        {
            int arraySize = Convert.ToBase64CharArray(this.leftOverBytes, 0, this.leftOverCount, this.lineChars, 0);
            // Cleared before the write completes, so a failed or cancelled write does not retry
            // these bytes.
            this.leftOverCount = 0;
            return this.WriteCharsAsync(this.lineChars, 0, arraySize, cancellationToken);
        }
        return TaskExtensions2.CompletedTask;
    }
}
