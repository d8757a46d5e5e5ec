/*
 * An EventArgs subclass that carries no data beyond its type.
 */
using System;

namespace Syriren
{
    public class QuitEventArgs : EventArgs
    {
        public QuitEventArgs() { }
    }
}
