using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;

/// <summary>
/// Adds a name and description to the base export, whose format is always Xml.
/// </summary>
internal sealed class XmlSurveyExport : SurveyExportBase
{
	private readonly string _name;

	private readonly string _description;

	/// <summary>
	/// Name and description are stored as given, with no null check.
	/// </summary>
	public XmlSurveyExport(string name, string description, HorizontalCoordinateSystem coordinateSystem, string path, IDictionary<string, ICollection<IPropertyProvider>> properties)
		: base(SurveyExportFormat.Xml, coordinateSystem, path, properties)
	{
		_name = name;
		_description = description;
	}

	public string GetName3()
	{
		return _name;
	}

	public string GetDescription()
	{
		return _description;
	}
}
