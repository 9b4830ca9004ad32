/*
 * Keeps one flag that a visit sets: kinds One and Two make it true, Three to Five make it false,
 * so GetActive reports the most recently visited kind.
 */
#nullable enable

internal sealed class ActivatableBase : ActionKindVisitor
{
    private bool isActive;

    public bool GetActive() => isActive;

    private void SetActive(bool value)
    {
        isActive = value;
    }

    protected override void VisitOne()
    {
        SetActive(true);
    }

    protected override void VisitTwo()
    {
        SetActive(true);
    }

    protected override void VisitThree()
    {
        SetActive(false);
    }

    protected override void VisitFour()
    {
        SetActive(false);
    }

    protected override void VisitFive()
    {
        SetActive(false);
    }
}
