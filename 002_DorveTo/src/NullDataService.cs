/*
 * An IRecordClient that never connects. Its query, write, update and save calls log a line and
 * complete at once with a null result, an empty list or a finished task. SendReportAsync and
 * LogMessage throw PlatformNotSupportedException. Callers that use those two must catch the
 * exception.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading.Tasks;

internal sealed class NullDataService : IRecordClient
{
	private readonly ILogger2 log;

	public NullDataService(ILogger2 log)
	{
		// A null logger is replaced by one that drops its lines, so the log calls below never need a
		// null check.
		this.log = log ?? SessionFactory.Create(Guid.Empty, null, false);
	}

	public bool IsConnected()
	{
		this.log.Info(StringResolver.ResolveString(-1973320770));
		return false;
	}

	public Task<AuthResult2> SendReportAsync(CacheContext map, DiagnosticReportWriter point)
	{
		throw new PlatformNotSupportedException();
	}

	public Task<AuthResult2> WriteRecordAsync(CacheContext db, AccountRecord identifier)
	{
		this.log.Info(StringResolver.ResolveString(-1973320862));
		// The task completes at once and its result is null, so callers must check the result, not
		// just await the task.
		return Task<AuthResult2>.FromResult((AuthResult2)null);
	}

	public void LogMessage(string dbName)
	{
		throw new PlatformNotSupportedException();
	}

	public Task SaveItemAsync(ConnectionSettings drawings, IEntityInfo layer)
	{
		this.log.Info(StringResolver.ResolveString(-1973320929));
		// Task.Delay(0) hands back an already completed task, so awaiting it continues
		// immediately.
		return Task.Delay(0);
	}

	public Task<AuthResult2> UpdateRecordAsync(CacheContext map, AccountRecord identifier)
	{
		this.log.Info(StringResolver.ResolveString(-1973320862));
		return Task<AuthResult2>.FromResult((AuthResult2)null);
	}

	public Task<IReadOnlyList<IEntityInfo>> QueryItemsAsync(string shapefileName, string workpaperName, ActionContext shading, IProjectRepository projection, IProjectService3 datum)
	{
		this.log.Info(StringResolver.ResolveString(-1973320509));
		return Task.FromResult((IReadOnlyList<IEntityInfo>)new List<IEntityInfo>());
	}
}
