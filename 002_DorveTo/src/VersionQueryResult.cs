/*
 * Holds an error text and a list of newest version strings, each field mapped under its
 * configuration label.
 */
using System.Collections.Generic;

[ModelMarker]
[Flag(Enabled = true)]
internal sealed class VersionQueryResult
{
    [Configuration(Label = "error")]
    public string Error { get; set; }

    [Configuration(Label = "newest-versions")]
    public List<string> NewestVersions { get; set; }
}
