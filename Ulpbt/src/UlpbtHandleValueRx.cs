/*
 * Declares a handler that receives a 16-bit handle and an untyped updated value.
 */
using System;

namespace Ulpbt
{
    public delegate void ValueUpdatedHandler( UInt16 handle, object value );
}
