/// <summary>
/// Single synchronous entry point that handles a Selection3 value.
/// </summary>
internal interface IHandlerFacade {
    void Handle(Selection3 selection);
}
