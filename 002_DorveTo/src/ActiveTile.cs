internal sealed class ActiveTile
{
    private readonly VersionTriple key;
    private IdleMessage value;

    public ActiveTile(VersionTriple key, IdleMessage value)
    {
        this.key = key;
        SetValue(value);
    }

    public VersionTriple Key
    {
        get
        {
            return this.key;
        }
    }

    public IdleMessage GetValue()
    {
        return this.value;
    }

    public void SetValue(IdleMessage value)
    {
        this.value = value;
    }
}
