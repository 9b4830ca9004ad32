/// <summary>
/// Date split into int year, month, day and short hour, minute.
/// </summary>
internal struct DateParts {
    internal int Year;
    internal int Month;
    internal int Day;
    internal short Hour;
    internal short Minute;
}
