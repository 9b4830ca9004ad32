using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorveTo.Tests.ModelB;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// What a map tool reaches through the service locator: the picked position (the selection
    /// state) and the item collection that takes what it makes; every other service stays idle.
    /// A pick moves the cursor and publishes it, as a click in the viewport does.
    /// </summary>
    internal sealed class MapToolHarness
    {
        public readonly List<IPropertyProvider> Added = new List<IPropertyProvider>();
        public readonly IServiceLocator Locator;
        private readonly Dictionary<Type, object> _services;
        private Vector32? _cursor;

        public MapToolHarness()
        {
            _services = new Dictionary<Type, object>
            {
                [typeof(ISelectionState)] = Stub<ISelectionState>.Create(("GetSelectedKfl", _ => _cursor), ("GetSelectedList", _ => new ISelectableItem[0])),
                [typeof(IItemCollection3)] = Collection,
            };
            Locator = Stub<IServiceLocator>.Create(typeof(IServiceLocator).GetMethods()
                .Select(m => (m.Name, (Func<object[], object>)(_ => Service(m.ReturnType)))).ToArray());
        }

        public IItemCollection3 Collection => Stub<IItemCollection3>.Create(("AddRange", a => { Added.AddRange((IEnumerable<IPropertyProvider>)a[0]); return null; }));

        public void Pick(object tool, double x, double y, double z)
        {
            _cursor = new Vector32(x, y, z);
            Call(tool, "RefreshLocation");
            Call(tool, "PublishCurrentSelection");
        }

        public static void Call(object tool, string name) =>
            tool.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);

        private object Service(Type type)
        {
            if (!_services.TryGetValue(type, out var service) && type.IsInterface)
            {
                service = typeof(Stub<>).MakeGenericType(type).GetMethod("Create")
                    .Invoke(null, new object[] { Array.Empty<(string, Func<object[], object>)>() });
                _services[type] = service;
            }

            return service;
        }
    }
}
