/*
 * Single method ToSpread that receives a StateMachine from Vallerio.SpaceMaker.
 */
using Vallerio.SpaceMaker;

public interface ISpreadProperty
{
    void ToSpread(StateMachine stateMachine);
}
