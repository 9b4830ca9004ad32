/// <summary>
/// Edits SurveyCalculation items, moves them by index, and commits or rolls back the changes.
/// </summary>
internal interface IEditSession
{
    bool HasChanges();
    void Add(SurveyCalculation item);
    void Remove(SurveyCalculation item);
    void Move(int from, int to);
    void Commit();
    void Rollback();
    void Resize(int width, int height);
}
