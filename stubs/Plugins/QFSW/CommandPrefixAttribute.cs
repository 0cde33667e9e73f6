// Stand-in for Quantum Console's CommandPrefixAttribute (QFSW.QC): the console itself is not part of the program.
using System;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    public sealed class CommandPrefixAttribute : Attribute
    {
        public CommandPrefixAttribute(string prefixName = "") { }
    }
}
