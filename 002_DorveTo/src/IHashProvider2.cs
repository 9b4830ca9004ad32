/// <summary>
/// Turns a text into its hashed form: the settings reader hands one out as its options, and a
/// labelled key stores its primary key through it.
/// </summary>
internal interface IHashProvider2
{
    string ComputeHash(string text);
}
