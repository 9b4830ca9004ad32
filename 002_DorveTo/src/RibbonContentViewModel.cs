/*
 * Wraps a layer processor so each ExecuteAsync call runs through the base class's TrackAsync with
 * its connection, while GetContext passes straight through untracked. Also defines a JWT header
 * model, a sequential native record whose leading size field holds its own marshaled size, and a
 * read-only Vector32 list that copies its input.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ForwardingStore : TelemetryDecoratorBase, ILayerProcessor
{
	private readonly ILayerProcessor inner;

	public ForwardingStore(ILayerProcessor inner, ITelemetrySession session) : base(session)
	{
		this.inner = inner;
	}

	public ClientOptions GetContext()
	{
		return inner.GetContext();
	}

	public Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, DiagnosticReportWriter report, CancellationToken token)
	{
		// ConfigureAwait(false) lets the inner call resume without the captured synchronization
		// context; the other three overloads follow the same pattern.
		return TrackAsync(connection, async () => await inner.ExecuteAsync(connection, report, token).ConfigureAwait(false));
	}

	public Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, NotifierBase notifier, CancellationToken token)
	{
		return TrackAsync(connection, async () => await inner.ExecuteAsync(connection, notifier, token).ConfigureAwait(false));
	}

	public Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, ChangeNotificationSink sink, CancellationToken token)
	{
		return TrackAsync(connection, async () => await inner.ExecuteAsync(connection, sink, token).ConfigureAwait(false));
	}

	public Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, PasswordHolder password, CancellationToken token)
	{
		return TrackAsync(connection, async () => await inner.ExecuteAsync(connection, password, token).ConfigureAwait(false));
	}
}

[ModelMarker]
[Flag(Enabled = true)]
internal sealed class JwtHeader
{
	/// <summary>
	/// The chain starts with just the given certificate; Algorithm has a private setter, so only
	/// this constructor sets it.
	/// </summary>
	public JwtHeader(string certificate)
	{
		Algorithm = StringResolver.ResolveString(-1973308662);
		TokenType = StringResolver.ResolveString(-1973388776);
		CertificateChain = new List<string>();
		CertificateChain.Add(certificate);
	}

	/// <summary>
	/// x5c, typ and alg are the standard JWT header names for the certificate chain, token type and
	/// signing algorithm.
	/// </summary>
	[Configuration("x5c")]
	public IList<string> CertificateChain { get; set; }

	[Configuration("typ")]
	public string TokenType { get; set; }

	[Configuration("alg")]
	public string Algorithm { get; private set; }
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal sealed class NativeRecord
{
	private readonly int size;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	internal string Name;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
	internal string Title;

	internal DisplayDeviceFlags Flags;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
	internal string Path;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
	internal string Comment;

	internal NativeRecord()
	{
		// With CharSet.Auto the ByValTStr lengths count characters, so the byte total SizeOf
		// reports depends on the platform's character width.
		size = (short) Marshal.SizeOf((object) this);
	}
}

internal sealed class ItemList : IEnumerable<Vector32>
{
	private readonly List<Vector32> values;

	public ItemList(IEnumerable<Vector32> values)
	{
		// Copying means later changes to the source sequence don't reach this list; a null source
		// throws here.
		this.values = new List<Vector32>(values);
	}

	public int Count
	{
		get
		{
			return values.Count;
		}
	}

	public Vector32 this[int index]
	{
		get
		{
			return values[index];
		}
	}

	public IEnumerator<Vector32> GetEnumerator()
	{
		return values.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
