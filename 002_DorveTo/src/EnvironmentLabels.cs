/*
 * Builds a fixed set of display and path labels once, in the static constructor, based on whether
 * the active runtime environment is Release. Both branches set the same fields. The config, cache
 * and log paths resolve from the same keys in both branches. Only the base name, the title and the
 * path template differ. The three path templates are then made by filling the chosen template with
 * a folder name and one of the three paths.
 */
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Facade;

internal sealed class EnvironmentLabels
{
  public static readonly string DisplayName;
  public static readonly string TitleText;
  public static readonly string ConfigPath;
  public static readonly string CachePath;
  public static readonly string LogPath;
  public static readonly string[] EmptyValues;
  public static readonly string DefaultText;
  public static readonly string PathTemplateA;
  public static readonly string PathTemplateB;
  public static readonly string PathTemplateC;
  private static readonly string _settingsFolder;

  static EnvironmentLabels()
  {
    // This array holds one empty string; it is not a zero-length array.
    EmptyValues = new[] { string.Empty };
    DefaultText = StringResolver.ResolveString(-1973053169);

    string name, template;
    // Any environment type other than Release takes this first branch.
    if (RunTimeEnvironmentHelper.ActiveRuntimeEnvironmentType != DorveTo.Core.Common.Domain.RuntimeEnvironment.RuntimeEnvironmentType.Release)
      {
        name = StringResolver.ResolveString(-1973053151);
        TitleText = StringResolver.ResolveString(-1973052733);
        ConfigPath = StringResolver.ResolveString(-1973052682);
        CachePath = StringResolver.ResolveString(-1973052789);
        LogPath = StringResolver.ResolveString(-1973052754);
        template = StringResolver.ResolveString(-1973052863);
      }
    else
      {
        name = StringResolver.ResolveString(-1973052896);
        TitleText = StringResolver.ResolveString(-1973052474);
        ConfigPath = StringResolver.ResolveString(-1973052682);
        CachePath = StringResolver.ResolveString(-1973052789);
        LogPath = StringResolver.ResolveString(-1973052754);
        template = StringResolver.ResolveString(-1973052435);
      }

    // The folder and the settings folder both start from the chosen name and differ only in their
    // resolved suffix.
    var folder = name + StringResolver.ResolveString(-1973052608);
    _settingsFolder = name + StringResolver.ResolveString(-1973052581);
    DisplayName = StringResolver.ResolveString(-1973406449) + name + StringResolver.ResolveString(-1973052553);

    // The folder is substituted first and the path second. Because of that order, any
    // second-placeholder text inside the folder is also replaced. The three templates differ only
    // in which path goes into the second placeholder.
    PathTemplateA = template.Replace(StringResolver.ResolveString(-1973052641), folder).Replace(StringResolver.ResolveString(-1973052626), ConfigPath);
    PathTemplateB = template.Replace(StringResolver.ResolveString(-1973052641), folder).Replace(StringResolver.ResolveString(-1973052626), CachePath);
    PathTemplateC = template.Replace(StringResolver.ResolveString(-1973052641), folder).Replace(StringResolver.ResolveString(-1973052626), LogPath);
  }
}
