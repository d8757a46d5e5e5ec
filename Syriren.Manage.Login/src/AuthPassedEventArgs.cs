/*
 * Carries the core engine whose authentication has passed to event handlers; the constructor sets
 * it and it can be replaced later.
 */
using System;
using Syriren.Domain.Coree;

namespace Syriren.Manage.Login
{
    public class AuthPassedEventArgs : EventArgs
    {
        private ICoreEngine _CoreEngine;
        public ICoreEngine CoreEngine
        {
            get { return _CoreEngine; }
            set { this._CoreEngine = value; }
        }

        public AuthPassedEventArgs(ICoreEngine engine)
        {
            CoreEngine = engine;
        }
    }
}
