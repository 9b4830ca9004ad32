/// <summary>
/// Serializable data holder for one survey record: an optional id, name, description, integer type,
/// UTC start time, GUI control code and a metadata list. Each value is exposed through a plain
/// property with no validation.
/// </summary>
[System.Serializable]
internal sealed class SurveyRecord
{
	private System.Nullable<System.Guid> id;

	private string name;

	private string description;
	private int type;
	private System.DateTime startDateUtc;

	private string guiControlCode;

	private System.Collections.Generic.List<LabelledValue> trackMetaData;
	/// <summary>
	/// Null when no id has been assigned.
	/// </summary>
	public System.Nullable<System.Guid> Id
	{
		get
		{
			return id;
		}

		set
		{
			id = value;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}

		set
		{
			name = value;
		}
	}

	public string Description
	{
		get
		{
			return description;
		}

		set
		{
			description = value;
		}
	}

	public int Type
	{
		get
		{
			return type;
		}

		set
		{
			type = value;
		}
	}

	/// <summary>
	/// The setter stores any DateTime as given and does not check its Kind.
	/// </summary>
	public System.DateTime StartDateUtc
	{
		get
		{
			return startDateUtc;
		}

		set {
			startDateUtc = value;
		}
	}

	public string GuiControlCode
	{
		get
		{
			return guiControlCode;
		}

		set
		{
			guiControlCode = value;
		}
	}

	/// <summary>
	/// The list reference is stored and returned as is, so callers share and can change the same
	/// list.
	/// </summary>
	public System.Collections.Generic.List<LabelledValue> TrackMetaData
	{
		get {
			return trackMetaData;
		}

		set
		{
			trackMetaData = value;
		}
	}
}
