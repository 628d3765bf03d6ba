/*
 * Keeps a stack of IState objects whose top is the active state, and calls their lifecycle hooks
 * as states are pushed, popped, replaced or cleared. A push can leave the state beneath visible,
 * and a pop resumes whatever it uncovers. SwitchState and RefreshWithState empty the whole stack
 * before entering the new state. Only one instance is kept, through SingletonMonoBehavior.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CyreVex
{
    public class StateMachine : Utilities.SingletonMonoBehavior<StateMachine>
    {
        private Stack<IState> stateStack = new Stack<IState>();
        public int Count
        {
            get { return stateStack.Count; }
        }
        /// <summary>
        /// With suspendCurrState false the covered state keeps its GUI shown, so the new state
        /// overlays it. The new state's onEnter runs after it is on the stack, so CurrentState
        /// already returns it.
        /// </summary>
        public void PushState(IState state, bool suspendCurrState = true)
        {
            IState currentStateObj = null;
            if (stateStack.Count > 0)
            {
                currentStateObj = stateStack.Peek();
                if (suspendCurrState)
                {
                    currentStateObj.onSuspend();
                }
            }

            stateStack.Push(state);
            state.onEnter();
        }

        /// <summary>
        /// Popping an empty stack does nothing. After the top is removed, the state now exposed
        /// gets onResume, not onEnter.
        /// </summary>
        public void PopState()
        {
            if (stateStack.Count > 0)
            {
                IState currentState = stateStack.Pop();
                currentState.onExit();
            }

            if (stateStack.Count > 0)
            {
                IState previousState = stateStack.Peek();
                if (previousState != null)
                {
                    previousState.onResume();
                }
            }
        }

        /// <summary>
        /// Unwinds from top to bottom, giving each state onSuspend and then onExit before it is
        /// dropped.
        /// </summary>
        public void SwitchState(IState state, bool useLoading = true)
        {
            while (stateStack.Count > 0)
            {
                IState currentState = stateStack.Pop();
                currentState.onSuspend();
                currentState.onExit();
            }
            stateStack.Push(state);
            state.onEnter();
        }

        /// <summary>
        /// Only the top state is swapped; states below it stay suspended and are not called.
        /// </summary>
        public void ReplaceState(IState state)
        {
            if (stateStack.Count > 0)
            {
                IState currentState = stateStack.Pop();
                currentState.onSuspend();
                currentState.onExit();
            }
            stateStack.Push(state);
            state.onEnter();
        }

        public IState CurrentState => (stateStack.Count > 0) ? stateStack.Peek() : null;

        /// <summary>
        /// Works like SwitchState, except that each cleared state gets only onExit, with no
        /// onSuspend first.
        /// </summary>
        public void RefreshWithState(IState state)
        {
            while (stateStack.Count > 0)
            {
                stateStack.Peek().onExit();
                stateStack.Pop();
            }
            stateStack.Push(state);
            state.onEnter();
        }


    }
}
