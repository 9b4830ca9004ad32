/// <summary>
/// Adds a boolean string check to the coordinate system resolver contract.
/// </summary>
internal interface IStringValidator : ICoordinateSystemResolver {
    bool Validate(string value);
}
