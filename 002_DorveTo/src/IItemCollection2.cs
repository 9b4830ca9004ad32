/*
 * Disposable collection of SurveyCalculation items with add, remove and take operations, integer
 * position and version readings, and sorting driven by an IRenderSettings2.
 */
using System;

internal interface IItemCollection2 : IDisposable
{
    int GetInsertIndex();
    bool IsEmpty();
    int Count { get; }
    int Version();
    int Generation();
    void Add(SurveyCalculation item);
    void Remove(SurveyCalculation item);
    SurveyCalculation TakeItem();
    int Offset();
    int Position();
    int Index();
    int Mark();
    void Sort(IRenderSettings2 settings);
}
