/// <summary>
/// Contract with separate calls to begin, end and cancel a batch.
/// </summary>
internal interface IBatchControl
{
    void BeginBatch();
    void EndBatch();
    void CancelBatch();
}
