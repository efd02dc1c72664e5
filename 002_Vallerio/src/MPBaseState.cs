using UnityEngine;

// 기본 상태 클래스
public class MPBaseState
{
    public string name;
    protected MPStateMachine stateMachine;

    public MPBaseState(string name, MPStateMachine stateMachine)
    {
        this.name = name;
        this.stateMachine = stateMachine;
    }

    public virtual void Enter() { } // 상태 진입 시 실행
    public virtual void UpdateLogic() { } // Update()에서 호출
    public virtual void UpdatePhysics() { } // LateUpdate()에서 호출
    public virtual void OnDrawGizmos() { } // OnDrawGizmos()에서 호출
    /// <summary>
    /// Called by ChangeState before the next state's Enter.
    /// </summary>
    public virtual void Exit() { }
}
