/*
 * Provides a StringWriter that formats with the invariant culture and reports a caller-chosen
 * Encoding, plus a Padding type that holds four side offsets.
 */
using System.Globalization;
using System.IO;
using System.Runtime.Versioning;
using System.Text;
using Encoding = System.Text.Encoding;

namespace DorveTo.Shared.Data.Exports.Geospatial
{
	internal sealed class EncodingStringWriter : StringWriter
	{
		private readonly System.Text.Encoding encoding;
		public EncodingStringWriter(Encoding encoding) : base(CultureInfo.InvariantCulture)
		{
			this.encoding = encoding;
		}
		/// <summary>
		/// Only the reported encoding changes; the text is still held in a .NET string.
		/// </summary>
		public override Encoding Encoding => encoding;
	}
	internal sealed class Padding
	{
		private readonly int left;
		private readonly int top;
		private readonly int right;
		private readonly int bottom;
		public int Left()
		{
			return (this.left);
		}
		public int Top()
		{
			return (this.top);
		}
		public int Right()
		{
			return (this.right);
		}
		public int Bottom()
		{
			return (this.bottom);
		}
	}
}
