/// <summary>
/// Five setters, each taking one int: mode, level, index, count and offset.
/// </summary>
internal interface IIntegerCommands {
    void SetMode(int value);
    void SetLevel(int value);
    void SetIndex(int value);
    void SetCount(int value);
    void SetOffset(int value);
}
