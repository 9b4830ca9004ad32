/*
 * A plain serializable data record for one cut/fill comparison. It holds two optional
 * terrain-state ids, fill and cut volumes with minimum and maximum height differences for each, a
 * dirty flag and a Guid id. Every property only reads or writes its backing field, with no
 * validation or change notification.
 */
using System;

[Serializable]
internal sealed class CutFillRecord
{
	/// <summary>
	/// Nullable, so a record can exist before any terrain state is linked; it is null until set.
	/// </summary>
	private int? activeTerrainStateId;
	private int? referenceTerrainStateId;
	/// <summary>
	/// Not checked against the cut volume or the height ranges; callers must keep these values
	/// consistent.
	/// </summary>
	private double fillVolume;
	private double cutVolume;
	private double minCutHeightDifference;
	private double maxCutHeightDifference;
	private double minFillHeightDifference;
	private double maxFillHeightDifference;
	/// <summary>
	/// Nothing in this class sets or clears the flag, so its meaning belongs to the callers that
	/// toggle it.
	/// </summary>
	private bool isDirty;
	/// <summary>
	/// Starts as Guid.Empty until a caller assigns one.
	/// </summary>
	private Guid id;
	public int? ActiveTerrainStateId
	{
		get
		{
			return this.activeTerrainStateId;
		}
		set
		{
			this.activeTerrainStateId = value;
		}
	}
	public int? ReferenceTerrainStateId
	{
		get
		{
			return this.referenceTerrainStateId;
		}
		set
		{
			this.referenceTerrainStateId = value;
		}
	}
	public double FillVolume
	{
		get
		{
			return this.fillVolume;
		}
		set
		{
			this.fillVolume = value;
		}
	}
	public double CutVolume
	{
		get
		{
			return this.cutVolume;
		}
		set
		{
			this.cutVolume = value;
		}
	}
	public double MinCutHeightDifference
	{
		get
		{
			return this.minCutHeightDifference;
		}
		set
		{
			this.minCutHeightDifference = value;
		}
	}
	public double MaxCutHeightDifference
	{
		get
		{
			return this.maxCutHeightDifference;
		}
		set
		{
			this.maxCutHeightDifference = value;
		}
	}
	public double MinFillHeightDifference
	{
		get
		{
			return this.minFillHeightDifference;
		}
		set
		{
			this.minFillHeightDifference = value;
		}
	}
	public double MaxFillHeightDifference
	{
		get
		{
			return this.maxFillHeightDifference;
		}
		set
		{
			this.maxFillHeightDifference = value;
		}
	}
	public bool IsDirty
	{
		get
		{
			return this.isDirty;
		}
		set
		{
			this.isDirty = value;
		}
	}
	public Guid Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
		}
	}
}
