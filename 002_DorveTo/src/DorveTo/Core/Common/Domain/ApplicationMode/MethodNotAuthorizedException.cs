/*
 * Declares an InvalidOperationException subtype that holds a fixed static message prefix.
 */
using System;

namespace DorveTo.Core.Common.Domain.ApplicationMode
{
    internal class MethodNotAuthorizedException : InvalidOperationException
    {
        private static readonly string Preface = "Method not authorized for this application mode, ";
    }
}
