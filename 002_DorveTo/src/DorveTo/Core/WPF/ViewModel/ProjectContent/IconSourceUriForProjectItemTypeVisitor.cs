/*
 * Turns a project item type into an icon location string. Each Visit override sets IconSourceUri
 * by appending a string, resolved from a fixed integer id through StringResolver, to
 * ResourceFacade.ImageRootUri. The property is the only state, so a reused instance holds just the
 * result of its latest visit.
 */
namespace DorveTo.Core.WPF.ViewModel.ProjectContent
{
  using DorveTo.Core.Common.Facade;

  internal class IconSourceUriForProjectItemTypeVisitor : DorveTo.Core.Common.Domain.ProjectItem.ProjectItemTypeVisitor
  {
    /// <summary>
    /// Null until a visit runs, since nothing else assigns it; the private setter means only the
    /// Visit overrides below can change it.
    /// </summary>
    public string IconSourceUri { get; private set; }

    protected override void VisitBoundary()
    {
      // Plain string concatenation, so no separator is inserted between the image root and the
      // resolved part.
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147635);
    }

    protected override void VisitContour()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147609);
    }

    protected override void VisitDem()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147600);
    }

    protected override void VisitMeasurement()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147199);
    }

    protected override void VisitOffsetTerrainModifier()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147162);
    }

    protected override void VisitOrthophoto()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147259);
    }

    protected override void VisitSurface()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147235);
    }

    protected override void VisitSurveyLine()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147210);
    }

    protected override void VisitSurveyPoint()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147314);
    }

    protected override void VisitTinTerrainModifier()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147289);
    }

    protected override void VisitPosition()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147385);
    }

    protected override void VisitCutFillMap()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147375);
    }

    protected override void VisitMultipoint()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973147351);
    }

    protected override void VisitProfile()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973146943);
    }

    protected override void VisitWater()
    {
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973146918);
    }

    protected override void VisitStockpile()
    {
      // Each item type has its own id. Adding a type therefore needs another override that follows
      // this same pattern with its own id.
      IconSourceUri = ResourceFacade.ImageRootUri + StringResolver.ResolveString(-1973146903);
    }
  }
}
