// Stand-in for the maker's board library (scripting): commands from scripts and the socket run
// on the methods that carry the matching attribute.
using System;

namespace PritaRel.Scripting
{
    [AttributeUsage(AttributeTargets.Method)]
    public class VisibleFromScriptAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class VisibleFromSocketAttribute : Attribute
    {
    }
}

namespace UFE_PritaRel.Scripting
{
    public class UFE_BaseSynchronization
    {
    }
}
