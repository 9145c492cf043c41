/*
 * Declares an attribute taking one string, which its constructor discards.
 */
using System;

namespace A
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
