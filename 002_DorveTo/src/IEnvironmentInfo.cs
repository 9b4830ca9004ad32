/*
 * Holds three integers behind plain get/set method pairs with no checks. Because it is
 * [Serializable], runtime serialization can store its private fields.
 */
using System;

[Serializable]
internal sealed class IEnvironmentInfo
{
    private int firstValue;
    private int secondValue;
    private int thirdValue;

    public int GetFirstValue() => firstValue;

    public void SetFirstValue(int value) => firstValue = value;

    public int GetSecondValue() => secondValue;

    public void SetSecondValue(int value) => secondValue = value;

    public int GetThirdValue() => thirdValue;

    public void SetThirdValue(int value) => thirdValue = value;
}
