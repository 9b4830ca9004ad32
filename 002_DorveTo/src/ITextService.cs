/*
 * Asynchronous text lookups keyed by a string and a count, some also taking a context or a plural
 * flag, that return strings, suggestion collections or a validity result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface ITextService
{
	Task<string> Describe(string key, int count, string context);

	Task<string> Format(string key, int count);

	Task<string> GetDefault();

	Task<string> Translate(string key, int count, string context);

	Task<string> Apply(string key, int count, bool plural);

	Task<string> Localize(string key, int count, string context);

	Task<IReadOnlyCollection<string>> GetSuggestions(string key, int count, string context);

	Task<bool> IsValid(string key);
}
