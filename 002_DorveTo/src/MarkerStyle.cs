/*
 * Holds the state of a set of markers (points, indices, scale, color, highlight and visibility)
 * and announces changes through an observable. The constructor fills the state directly without
 * publishing anything. SetColor, SetHighlight and SetVisible each update their field first and
 * then push to the subject, so subscribers read the new state.
 */
using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class MarkerStyle : IColorItem
{
	private readonly IObservable<ObservableBoolean> changes;

	private readonly Point22[] surveyPoints;

	private readonly float scale;

	private readonly uint[] indices;

	private readonly Subject<ObservableBoolean> changesSubject = new Subject<ObservableBoolean>();

	private DorveTo.Core.Common.Toolkit.Color.Color color;

	private bool isHighlighted;

	private bool isVisible;

	public MarkerStyle(Point22[] points, uint[] pointIndices, float markerScale, DorveTo.Core.Common.Toolkit.Color.Color markerColor, bool visible)
	{
		// The caller's arrays are stored as given and returned by the getters, so every holder
		// shares the same arrays.
		surveyPoints = points;
		indices = pointIndices;
		scale = markerScale;
		Color = markerColor;
		IsVisible = visible;
		changes = changesSubject;
		UpdateHighlighted(value: false);
	}

	public IObservable<ObservableBoolean> GetChanges()
	{
		return changes;
	}

	public Point22[] GetSurveyPoints()
	{
		return surveyPoints;
	}

	public float GetScale()
	{
		return scale;
	}

	public uint[] GetIndices()
	{
		return indices;
	}

	public DorveTo.Core.Common.Toolkit.Color.Color Color
	{
		get
		{
			return color;
		}
		private set
		{
			color = value;
		}
	}

	public bool IsHighlighted()
	{
		return isHighlighted;
	}

	private void UpdateHighlighted(bool value)
	{
		isHighlighted = value;
	}

	public DorveTo.Core.Common.Toolkit.Color.Color GetEmphasizedColor()
	{
		if (!IsHighlighted())
		{
			return Color;
		}
		
		var current = Color;
		int delta;
		if (current.Alpha < 240)
		{
			// When highlighted, alpha is raised by (255 - alpha) / (2 + alpha / 51) in integer
			// division: 0 becomes 127, and 100 gains 155 / 3 = 51 to become 151.
			delta = (255 - current.Alpha) / (2 + current.Alpha / 51);
		}
		else
		{
			// At 240 or above the color turns slightly more transparent instead, so 255 becomes
			// 240.
			delta = -15;
		}
		current = Color;
		var alpha = (byte)Math.Min(current.Alpha + delta, 255);
		current = Color;
		return current.ToTransparent(alpha);
	}

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		private set
		{
			isVisible = value;
		}
	}

	public void SetColor(DorveTo.Core.Common.Toolkit.Color.Color newColor)
	{
		Color = newColor;
		// Publishes even when the value did not change.
		changesSubject.OnNext(ObservableBoolean.Default);
	}

	public void SetHighlight(bool highlighted)
	{
		UpdateHighlighted(highlighted);
		changesSubject.OnNext(ObservableBoolean.Default);
	}

	public void SetVisible(bool visible)
	{
		IsVisible = visible;
		changesSubject.OnNext(ObservableBoolean.Default);
	}
}
