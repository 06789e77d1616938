/*
 * Declares an attribute, allowed on any target, whose string argument is discarded.
 */
using System;

namespace App
{
    [AttributeUsage(AttributeTargets.All)]
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {

        }
    }
}
