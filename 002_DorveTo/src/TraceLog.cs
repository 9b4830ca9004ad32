/*
 * Static holder of start and last times captured at type initialization and a shared text buffer
 * that ReadLog returns as a string.
 */
using System;
using System.Text;

/// <summary>
/// 処理時間計測クラス。
/// </summary>
internal static class TraceLog
{
    private static DateTime startTime = DateTime.Now;

    /// <summary>
    /// Static initializers run in textual order, so this starts equal to startTime.
    /// </summary>
    private static DateTime lastTime = startTime;

    private static StringBuilder buffer = new();

    public static void Write(string message) { }

    public static string ReadLog() => buffer.ToString();
}
