using System;
using System.Windows.Forms;

namespace Telbetec.Controls.ExtendedListViews
{
	/// <summary>
	/// Specifies the multi-select mode used by the extended listview control.
	/// </summary>
	public enum MultiSelectMode
	{
		/// <summary>
		/// Only one item may be selected at a time.
		/// </summary>
		Single,
		/// <summary>
		/// Multiple items may be selected.
		/// </summary>
		Range,
		/// <summary>
		/// The values are implicit (0, 1, 2), so inserting a member before Selective changes its
		/// integer value.
		/// </summary>
		Selective
	};

	/// <summary>
	/// Used with the ColumnScaleStyle property to specify the type of column scaling.
	/// </summary>
	public enum ColumnScaleStyle
	{
		/// <summary>
		/// Column width adjusted by the user using the column headers 
		/// is not affected when the ListView is resized.
		/// </summary>
		Slide,
		/// <summary>
		///	Where the Width of all columns not = -1 and combined would be less than the ListView control
		///	Width= (ProportionalWidthScale*(<see cref="ListView.Width" /> - Columns with Width=-1) /(<see cref="ListView.Width" /> - All Columns Width))*Column Width
		///	Otherwise Standard column behavior is observed.
		/// </summary>
		Spring
	};

}
