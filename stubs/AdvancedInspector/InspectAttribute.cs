// Stand-in for the Advanced Inspector editor plug-in's [Inspect] attribute: marks a member to show in
// the editor; it changes nothing at run time.
using System;

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
    }
}
