using DorveTo.Core.Common.Domain.CoordinateSystem;
using System.Threading.Tasks;

/// <summary>
/// Reprojects the project's content into another horizontal coordinate system.
/// </summary>
internal interface IReprojectionService
{
    Task ReprojectAsync(HorizontalCoordinateSystem target);
}
