/*
 * Asynchronously looks up a Guid by name, names a Guid, or deletes one.
 */
using System;
using System.Threading.Tasks;

internal interface IGuidStore
{
	Task<Guid?> GetGuidAsync(string name);

	Task<string> SetNameAsync(Guid id, string name);

	Task DeleteAsync(Guid id);
}
