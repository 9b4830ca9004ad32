/*
 * Abstract base holding the settings shared by a survey export: the format, the horizontal
 * coordinate system, the output file name and a map from string keys to property providers. All
 * four are fixed at construction and returned by getters.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

internal abstract class SurveyExportBase
{
    private readonly SurveyExportFormat _exportFormat;
    private readonly HorizontalCoordinateSystem _coordinateSystem;
    private readonly string _outputFileName;
    /// <summary>
    /// The constructor keeps the caller's dictionary, and GetGroupedRows returns that same instance
    /// rather than a copy, so changes made through either are seen by both.
    /// </summary>
    private readonly IDictionary<string, System.Collections.Generic.ICollection<IPropertyProvider>> _layerMetas;

    public SurveyExportBase(
        SurveyExportFormat exportFormat, 
        HorizontalCoordinateSystem coordinateSystem,
        string outputFileName, 
        IDictionary<string, System.Collections.Generic.ICollection<IPropertyProvider>> layerMetas)
    {
        _exportFormat = exportFormat;
        _coordinateSystem = coordinateSystem;
        _outputFileName = outputFileName;
        _layerMetas = layerMetas;
    }

    public SurveyExportFormat GetExportFormat()
    {
        return _exportFormat;
    }

    public HorizontalCoordinateSystem GetCoordinateSystem()
    {
        return _coordinateSystem;
    }

    /// <summary>
    /// Returns the output file name exactly as it was passed in, with no path built or checked.
    /// </summary>
    public string GetFilePath()
    {
        return _outputFileName;
    }

    public IDictionary<string, System.Collections.Generic.ICollection<IPropertyProvider>> GetGroupedRows()
    {
        return _layerMetas;
    }
}
