// Stand-in for the loader that the shipped program uses to hide its own logic and strings from a
// reader: the shipped build runs routines from a resource stream, each picked by a key. This
// stand-in decodes nothing and holds none of those routines. GetResourceStream gives an empty
// stream. The reader's routines that return nothing (the log, trace and write calls, and the other
// void routines) do nothing. The routines that return a result throw NotSupportedException: no
// result can be made up for them, so whatever rests on one (a licence or activation check
// included) fails and never passes.
using System;
using System.IO;

internal static class ResourceLoader
{
    private static readonly ILogger Reader = new HiddenRoutineReader();

    public static ILogger CreateReader()
    {
        return Reader;
    }

    public static Stream GetResourceStream()
    {
        return Stream.Null;
    }

    private sealed class HiddenRoutineReader : ILogger
    {
        public void Write(Stream stream, string key, object[] arguments)
        {
        }

        public void Log(Stream stream, string key, object[] arguments)
        {
        }

        public void Trace(Stream stream, string key, object[] arguments)
        {
        }

        public void tye(Stream stream, string key, object[] arguments)
        {
        }

        public void Execute(Stream stream, string key, object[] arguments)
        {
        }

        public void Run(Stream stream, string key, object[] arguments)
        {
        }

        public void InvokeAction(Stream stream, string key, object[] arguments)
        {
        }

        public void InvokeVoid(Stream stream, string key, object[] arguments)
        {
        }

        public object Evaluate(Stream stream, string key, object[] arguments) => throw NoResult();

        public object Invoke(Stream stream, string key, object[] arguments) => throw NoResult();

        public object InvokeFunction(Stream stream, string key, object[] arguments) => throw NoResult();

        public object InvokeGeneric(Stream stream, string key, object[] arguments, Type[] typeArguments, object third, object fourth) => throw NoResult();

        public object ufa(Stream stream, string key, object[] arguments) => throw NoResult();

        public object Read(Stream stream, string key, object[] arguments) => throw NoResult();

        public object RetrieveObject(Stream stream, string key, object[] arguments) => throw NoResult();

        public object Deserialize(Stream stream, string key, object[] arguments) => throw NoResult();

        private static NotSupportedException NoResult()
        {
            return new NotSupportedException("This build does not hold the hidden routine that would give this result.");
        }
    }
}
