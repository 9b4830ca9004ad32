/*
 * Sets the selected id; the Guid parameter is nullable.
 */
using System;

internal interface ISelectionSetter
{
	void SetSelectedId(Guid? id);
}
