/// <summary>
/// Immutable holder that pairs an OpenValidation with two flags; all three values are fixed at
/// construction and are only read back through the getters.
/// </summary>
internal sealed class ProjectLoadOutcome
{
    private readonly OpenValidation _validation;
    private readonly bool _firstFlag;
    private readonly bool _secondFlag;

    public ProjectLoadOutcome( OpenValidation validation, bool firstFlag, bool secondFlag )
    {
        _validation = validation;
        _firstFlag = firstFlag;
        _secondFlag = secondFlag;
    }

    public OpenValidation GetValidation()
    {
        return _validation;
    }

    public bool GetFirstFlag()
    {
        return _firstFlag;
    }

    public bool GetSecondFlag()
    {
        return _secondFlag;
    }
}
