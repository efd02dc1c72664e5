/*
 * Runs the current MPBaseState from Unity callbacks. Start takes the state from the overridable
 * GetInitialState and enters it; Update, LateUpdate and OnDrawGizmos then call the matching state
 * methods.
 */
using UnityEngine;

// 상태 머신 클래스
public class MPStateMachine : MonoBehaviour
{
    internal MPBaseState currentState;

    private void Start()
    {
        currentState = GetInitialState();
        if (currentState != null)
            currentState.Enter();
    }

    private void Update()
    {
        if (currentState != null)
            currentState.UpdateLogic();
    }

    private void LateUpdate()
    {
        if (currentState != null)
            currentState.UpdatePhysics();
    }

    private void OnDrawGizmos()
    {
        if (currentState != null)
            currentState.OnDrawGizmos();
    }

    public void GameObjectDestroy(Object obj)
    {
        Destroy(obj);
    }

    // 상태 변경
    public void ChangeState(MPBaseState newState)
    {
        // currentState must already be set; with a null current state, Exit throws
        // NullReferenceException. The old state exits before the new one enters.
        currentState.Exit();

        currentState = newState;
        currentState.Enter();
    }

    protected virtual MPBaseState GetInitialState()
    {
        return null; // 파생 클래스에서 초기 상태 지정
    }

    private void OnGUI()
    {
    }
}
