using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace DorveTo.Tests.ModelB
{
    /// <summary>
    /// A collaborator the test does not look at: each call answers what an idle service would (a
    /// stream that never emits, a finished task, an empty scope, else the type's default), unless
    /// the test hands in what a named member does.
    /// </summary>
    public class Stub<T> : DispatchProxy where T : class
    {
        private Dictionary<string, Func<object[], object>> _members;

        public static T Create(params (string Name, Func<object[], object> Body)[] members)
        {
            var proxy = Create<T, Stub<T>>();
            var stub = (Stub<T>)(object)proxy;
            stub._members = new Dictionary<string, Func<object[], object>>();
            foreach (var member in members)
            {
                stub._members[member.Name] = member.Body;
            }

            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (_members.TryGetValue(method.Name, out var body))
            {
                return body(args);
            }

            return Idle(method.ReturnType);
        }

        private static object Idle(Type type)
        {
            if (type == typeof(void))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type == typeof(IDisposable))
            {
                return Disposable.Empty;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = Idle(type.GetGenericArguments()[0]);
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IObservable<>))
            {
                return typeof(Observable).GetMethod(nameof(Observable.Never), Type.EmptyTypes).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, null);
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
