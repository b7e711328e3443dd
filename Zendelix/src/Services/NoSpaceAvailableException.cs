/*
 * Declares an exception type with only a parameterless constructor, so it carries no message or
 * data of its own and callers tell it apart by its type alone.
 */
using System;

namespace Zendelix.Services
{
    public class NoSpaceAvailableException : Exception
    {
        public NoSpaceAvailableException() : base()
        {
            
        }
    }
}
