/*
 * Gives private property access to fields of the terrain lens view model that are declared in
 * another part of the class; each getter returns one field and each setter only assigns it, with
 * no check or other step.
 */
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.TerrainLens
{
	internal partial class VsTerrainLensViewModel:
		ViewModelBase
	{
		private	bool
			ShowSlopeBands
		{
			get	{ return	this.showSlopeBands; }
			set	{ this.showSlopeBands = value; }
		}
		
		
		/// <summary>
		/// Reads and writes isContourMapLensActive, not a field named after the property.
		/// </summary>
		private	bool
			ShowContours2
		{
			get	{ return	this.isContourMapLensActive; }
			set	{ this.isContourMapLensActive = value; }
		}
		
		
		/// <summary>
		/// Backed by contourInterval2.
		/// </summary>
		private	double
			ContourInterval
		{
			get	{ return	this.contourInterval2; }
			set	{ this.contourInterval2 = value; }
		}
		
		
		/// <summary>
		/// Stores any double as given; no range is enforced here.
		/// </summary>
		private	double
			ContourOpacity
		{
			get	{ return	this.contourOpacity; }
			set	{ this.contourOpacity = value; }
		}
		
		
		private	double
			ContourLineWidth
		{
			get	{ return	this.contourLineWidth; }
			set	{ this.contourLineWidth = value; }
		}
		
		
		private	string
			LegendTitle
		{
			get	{ return	this.legendTitle; }
			set	{ this.legendTitle = value; }
		}
		
		
		/// <summary>
		/// Backed by isHeightMapMinMaxVisible.
		/// </summary>
		private	bool
			ShowSteepnessLabels
		{
			get	{ return	this.isHeightMapMinMaxVisible; }
			set	{ this.isHeightMapMinMaxVisible = value; }
		}
		
		
		/// <summary>
		/// Backed by isDisplayedInFoot, so setting this property changes that field.
		/// </summary>
		private	bool
			ShowGridLines
		{
			get	{ return	this.isDisplayedInFoot; }
			set	{ this.isDisplayedInFoot = value; }
		}
		
		
		private	string
			ElevationUnitLabel
		{
			get	{ return	this.elevationUnitLabel; }
			set	{ this.elevationUnitLabel = value; }
		}
		
		
		/// <summary>
		/// The low, mid and high slope colours map onto slopeDirectionArrowColor, majorContourColor
		/// and minorContourColor, in that order.
		/// </summary>
		private	System.Windows.Media.Color
			SlopeLowColor
		{
			get {
				return this.slopeDirectionArrowColor;
				}
			set {
				this.slopeDirectionArrowColor = value;
				}
		}
		
		
		private	System.Windows.Media.Color
			SlopeMidColor
		{
			get {
				return this.majorContourColor;
				}
			set {
				this.majorContourColor = value;
				}
		}
		
		
		private	System.Windows.Media.Color
			SlopeHighColor
		{
			get {
				return this.minorContourColor;
				}
			set {
				this.minorContourColor = value;
				}
		}
		
		
		private	System.Windows.Media.Color
			FlatColor
		{
			get {
				return this.flatColor;
				}
			set {
				this.flatColor = value;
				}
		}
	}
}
