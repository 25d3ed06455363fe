/// <summary>
/// Reports whether a result has come back, and the boolean it returned.
/// </summary>
public interface ISynchronizationHelperInfo
{
    bool IsReturned();
    bool ReturnedValue();
}
