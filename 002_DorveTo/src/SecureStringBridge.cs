/*
 * Wraps a SecureString provider and two calls, all carried out by a reader from ResourceLoader.
 * Each call passes this instance and its argument, with a fixed entry name, to that reader's
 * invocation on the resource stream.
 */
using System;
using System.Security;

sealed class SecureStringBridge
{
    private readonly AppCredentials credentials;

    public SecureStringBridge(Func<SecureString> secureStringProvider)
    {
        // The provider is handed over during construction, before either invoke method can run.
        Initialize(secureStringProvider);
    }

    public string InvokeMethod(object argument)
    {
        var args = new object[] { this, argument };
        return (string)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e<(-RO<g", args);
    }

    public T InvokeMethodAs<T>(string data)
    {
        var args = new object[] { this, data };
        var typeArguments = new Type[] { typeof(T) };
        return (T)ResourceLoader.CreateReader().InvokeGeneric(ResourceLoader.GetResourceStream(), ",9e;#-RO9f", args, typeArguments, null, null);
    }

    private void Initialize(Func<SecureString> secureStringProvider)
    {
        var args = new object[] { this, secureStringProvider };
        ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), "", args);
    }
}
