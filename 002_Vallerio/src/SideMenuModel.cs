/// <summary>
/// Holds a side menu's fixed minimum and maximum widths and its open or closed state, which starts
/// Open unless given otherwise. FlipTheSideMenuState switches between the two states, and the
/// widths are only stored.
/// </summary>
internal class SideMenuModel
{
    internal enum State 
    {
        Open,
        Close,
    }

    internal readonly float minWidht;
    internal readonly float maxWidht;
    public State CurrentState => currentState;

    private State currentState;

    private void ChangeSideMenuState(State state)
    {
        currentState = state;
    }

    public SideMenuModel(float minWidth, float maxWidth, State state = State.Open)
    {
        this.minWidht = minWidth;
        this.maxWidht = maxWidth;
        this.currentState = state;
    }

    public void FlipTheSideMenuState()
    {
        State state = currentState == State.Close ? State.Open : State.Close;
        ChangeSideMenuState(state);
    }
}
