// Stand-in for PostSharp (PostSharp.Extensibility), which no registry serves: the error an aspect
// raises when it stands where it does not apply.
using System;

namespace PostSharp.Extensibility
{
    /// <summary>Thrown by an aspect's validation when its target does not fit it.</summary>
    public class InvalidAnnotationException : Exception
    {
        public InvalidAnnotationException(string message)
            : base(message)
        {
        }
    }
}
