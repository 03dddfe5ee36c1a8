/// <summary>
/// One state's hooks, called on entering, on each execution step, and on exiting.
/// </summary>
public interface IState
{
    void Enter();
    void Execute();
    void Exit();
}
