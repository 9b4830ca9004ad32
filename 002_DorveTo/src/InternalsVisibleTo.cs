// The tests reach the program's internal classes (GenerateAssemblyInfo is off, so the
// project's InternalsVisibleTo item is not turned into this attribute).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DorveTo.Tests")]
