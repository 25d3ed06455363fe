/// <summary>
/// An object kept by LimitedPool, told when it goes into the pool and when it is handed out.
/// </summary>
public interface ILimitedPoolObj
{
    void Pushed();
    void Popped();
}
