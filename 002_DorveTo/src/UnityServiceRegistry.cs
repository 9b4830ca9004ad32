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
    this._container.RegisterType<TInterface, TImplementation>(new ContainerControlledLifetimeManager());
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
