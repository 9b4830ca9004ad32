/*
 * Combines a list of child rules into one rule, and the kind returned by biqg() decides how their
 * results are joined.
 */
using System;
using System.Collections.Generic;

internal sealed class CompositeRule : Rule
{
    private List<Rule> rules;

    public CompositeRule()
    {
        SetRules(new List<Rule>());
    }

    public List<Rule> GetRules()
    {
        return this.rules;
    }
    /// <summary>
    /// Stores the list reference as given, so later changes to that list change what Evaluate sees.
    /// </summary>
    public void SetRules(List<Rule> value)
    {
        this.rules = value;
    }

    public override bool Evaluate(Item first, Item second)
    {
        switch (biqg())
        {
            // Stops at the first child that returns false; an empty list gives true.
            case CompositeKind.Intersection:
                foreach (var item in GetRules())
                {
                    if (!item.Evaluate(first, second))
                        return false;
                }
                return true;
            // Stops at the first child that returns true; an empty list gives false.
            case CompositeKind.Union:
                foreach (var item in GetRules())
                {
                    if (item.Evaluate(first, second))
                        return true;
                }
                return false;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
