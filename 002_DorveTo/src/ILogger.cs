// The reader that ResourceLoader.CreateReader hands out: each member takes the resource stream, the
// key of a hidden routine and its arguments. See ResourceLoader.cs: this build holds none of the
// hidden routines, so the stand-in runs none of them.
using System;
using System.IO;

internal interface ILogger
{
    void Write(Stream stream, string key, object[] arguments);

    void Log(Stream stream, string key, object[] arguments);

    void Trace(Stream stream, string key, object[] arguments);

    void tye(Stream stream, string key, object[] arguments);

    void Execute(Stream stream, string key, object[] arguments);

    void Run(Stream stream, string key, object[] arguments);

    void InvokeAction(Stream stream, string key, object[] arguments);

    void InvokeVoid(Stream stream, string key, object[] arguments);

    object Evaluate(Stream stream, string key, object[] arguments);

    object Invoke(Stream stream, string key, object[] arguments);

    object InvokeFunction(Stream stream, string key, object[] arguments);

    object InvokeGeneric(Stream stream, string key, object[] arguments, Type[] typeArguments, object third, object fourth);

    object ufa(Stream stream, string key, object[] arguments);

    object Read(Stream stream, string key, object[] arguments);

    object RetrieveObject(Stream stream, string key, object[] arguments);

    object Deserialize(Stream stream, string key, object[] arguments);
}
