/*
 * Holds a character's current state as one of the CHARACTER_STATE integers and notifies a single
 * registered handler whenever it changes.
 */
using System;
using UnityEngine;


namespace IdleDefense {
    /// <summary>
    /// State ids; a new controller reads 0, IDLE, because the field starts at its default.
    /// </summary>
    public class CHARACTER_STATE {
        public const int IDLE = 0;
        public const int MOVE = 1;
        public const int ATTACK = 2;
        public const int DIE = 3;
        public const int BLOCK = 4;
        public const int STORE = 5;
        public const int SKILL = 6;
    }

    public class CharacterStateController : MonoBehaviour {
        int mCurrentState;

        event CharacterStateChangeDelegate mStateChange;

        public int getCurrentState() {
            return mCurrentState;
        }

        /// <summary>
        /// Setting the state it already has fires no event.
        /// </summary>
        public void setCurrentState( int pState) {
            if (mCurrentState != pState) {
                this.mCurrentState = pState;

                if (mStateChange != null) {
                    mStateChange( this.mCurrentState );
                }
            }
        }

        public bool isDead() {
            return isState ( CHARACTER_STATE.DIE );
        }

        public bool isState( int pState ) {
            return getCurrentState() == pState;
        }

        public bool notState( int pState ) {
            return !isState ( pState );
        }

        /// <summary>
        /// Removes every handler already attached before adding pHandler, so only the most recent
        /// handler is notified.
        /// </summary>
        public void addStateChangeHandler( CharacterStateChangeDelegate pHandler ) {
            if (mStateChange != null) {
                Delegate[] handlers = mStateChange.GetInvocationList();
                for (int i = 0, size = handlers.Length; i < size; i++) {
                    mStateChange -= (CharacterStateChangeDelegate)handlers[ i ];
                }
            }
            mStateChange += pHandler;
        }

        public delegate void CharacterStateChangeDelegate( int pState );
    }
}
