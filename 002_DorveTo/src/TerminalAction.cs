/// <summary>
/// When tcsetattr applies the new terminal attributes (TCSANOW, TCSADRAIN, TCSAFLUSH).
/// </summary>
internal enum TerminalAction
{
    Now = 0,
    Drain = 1,
    Flush = 2,
}
