/*
 * Marks a class or interface, at most once, with an enabled flag that is set in the constructor
 * and can be changed afterwards.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class ToggleAttribute : DescribedAttribute
{
  private bool _isEnabled;

  public ToggleAttribute(bool isEnabled)
  {
    this._isEnabled = isEnabled;
  }

  public bool IsEnabled { get => this._isEnabled; set => this._isEnabled = value; }
}
