/*
 * Disposable scope that hands out catalog, repository, logger and config accessors.
 */
using System;

internal interface ISessionScope : IDisposable
{
	IPointSource GetCatalog();

	IReader GetRepository();

	ILookupTable GetLogger();

	IIndexedLookup GetConfig();
}
