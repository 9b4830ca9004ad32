using System;
using DorveTo.Core.Common.Toolkit.Enum;

/// <summary>
/// The base class for a visitor which can visit all of the values
/// of a <see cref="LogCategory2"/> .
/// </summary>
internal abstract class ActionKindVisitor : EnumVisitorBase<LogCategory2>
{
	/// <summary>
	/// Code executed when <see cref="LogCategory2.ChoiceOne"/> is passed
	/// to <see cref="Dispatch(LogCategory2)"/> .
	/// </summary>
	protected abstract void VisitOne();

	/// <summary>
	/// Code executed when <see cref="LogCategory2.ChoiceTwo"/> is passed
	/// to <see cref="Dispatch(LogCategory2)"/> .
	/// </summary>
	protected abstract void VisitTwo();

	/// <summary>
	/// Code executed when <see cref="LogCategory2.ChoiceThree"/> is passed
	/// to <see cref="Dispatch(LogCategory2)"/> .
	/// </summary>
	protected abstract void VisitThree();

	/// <summary>
	/// Code executed when <see cref="LogCategory2.ChoiceFour"/> is passed
	/// to <see cref="Dispatch(LogCategory2)"/> .
	/// </summary>
	protected abstract void VisitFour();

	/// <summary>
	/// Code executed when <see cref="LogCategory2.ChoiceFive"/> is passed
	/// to <see cref="Dispatch(LogCategory2)"/> .
	/// </summary>
	protected abstract void VisitFive();

	/// <summary>
	/// Dispatches a handler based upon the value of an enum.
	/// </summary>
	/// <param name="value"> The value of the <see cref="LogCategory2"/> to resolve. </param>
	public void Dispatch(LogCategory2 value)
	{
		// Only the five named values are handled. Any other value, such as an undefined number
		// cast to the enum, throws ArgumentOutOfRangeException. A new enum member therefore needs
		// its own abstract method and branch here, or dispatching it will throw.
		if (value == LogCategory2.ChoiceOne)
		{
			VisitOne();
		}
		else if (value == LogCategory2.ChoiceTwo)
		{
			VisitTwo();
		}
		else if (value == LogCategory2.ChoiceThree)
		{
			VisitThree();
		}
		else if (value == LogCategory2.ChoiceFour)
		{
			VisitFour();
		}
		else if (value == LogCategory2.ChoiceFive)
		{
			VisitFive();
		}
		else
		{
			throw new ArgumentOutOfRangeException(nameof(value), value, null);
		}
	}
}
