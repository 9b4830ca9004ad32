using Unity;
using Unity.Lifetime;

public sealed class UnityServiceRegistry : ITypeRegistry
{
  private readonly IUnityContainer _container;

  public UnityServiceRegistry(IUnityContainer container)
  {
    this._container = container;
  }

  void ITypeRegistry.RegisterSingleton<TClass>()
  {
    this._container.RegisterType<TClass>(new ContainerControlledLifetimeManager());
  }

  void ITypeRegistry.RegisterMapping<TClass>()
  {
    // ContainerControlledLifetimeManager gives one instance per container for each registration.
    this._container.RegisterType<TClass>(new ContainerControlledLifetimeManager());
  }

  void ITypeRegistry.RegisterMapping<TInterface, TImplementation>()
  {
    // The one instance belongs to the implementation, so every interface mapped to it shares it
    // (in Unity 5 a lifetime given with the mapping would make one instance per interface).
    if (!this._container.IsRegistered<TImplementation>())
    {
      this._container.RegisterType<TImplementation>(new ContainerControlledLifetimeManager());
    }

    this._container.RegisterType<TInterface, TImplementation>();
  }

  /// <summary>
  /// Resolving goes straight to the Unity container, so an unregistered concrete type is still
  /// built by Unity.
  /// </summary>
  T ITypeRegistry.Resolve<T>()
  {
    return this._container.Resolve<T>();
  }
}
