/*
 * Stores a file name, a read order and an optional clip polygon as a serializable entry that
 * visitors reach through Accept.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

[Serializable]
internal sealed class FileEntry : Annotation2
{
	private string fileFullName;

	private int readOrder;

	private PathGraph clipPolygon;

	public string FileFullName
	{
		get
		{
			return fileFullName;
		}
		set
		{
			fileFullName = value;
		}
	}

	public int ReadOrder
	{
		get
		{
			return readOrder;
		}
		set
		{
			readOrder = value;
		}
	}

	/// <summary>
	/// If the JSON omits this property, deserialization fills in the default, null.
	/// </summary>
	[DefaultValue(null)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public PathGraph ClipPolygon
	{
		get
		{
			return clipPolygon;
		}
		set
		{
			clipPolygon = value;
		}
	}

	/// <summary>
	/// Passing this lets the visitor choose its FileEntry overload of VisitAsync.
	/// </summary>
	protected override Task Accept(ItemVisitorBase visitor)
	{
		return visitor.VisitAsync(this);
	}
}
