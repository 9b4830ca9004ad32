/*
 * Saves coordinate system options and configures import coordinate settings, both asynchronously.
 */
using System.Threading.Tasks;

internal interface IRemoteGateway
{
    Task<ProjectSettings> SaveAsync(CoordinateSystemOptions options);
    Task<CoordinateImportResult> ConfigureImportCoordinateSettingsForm(CoordinateSettings settings);
}
