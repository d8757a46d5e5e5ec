/*
 * Carries a login state transition to event handlers as the previous and the new LoginState
 * values. The constructor sets both, and both stay writable afterwards.
 */
using System;

namespace Syriren.Manage.Login
{
    public class LoginStateChangedEventArgs : EventArgs
    {
        private LoginState _old;
        public LoginState Old
        {
            get
            {
                return _old;
            }
            set
            {
                _old = value;
            }
        }

        private LoginState _new;
        public LoginState New
        {
            get
            {
                return _new;
            }
            set
            {
                _new = value;
            }
        }
        
        /// <summary>
        /// Argument order matters: the first argument is stored as Old and the second as New.
        /// </summary>
        public LoginStateChangedEventArgs(LoginState oldState,LoginState newState)
        {
            Old = oldState;
            New = newState;
        }
    }
}
