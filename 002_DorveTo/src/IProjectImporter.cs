/*
 * Imports a project from a path using string-to-pair mappings and an overwrite flag, and returns a
 * TextMapping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IProjectImporter
{
    Task<TextMapping> ImportProject(string path, Dictionary<string, Tuple<string, string>> mappings, bool overwrite);
}
