// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute (UnityEngine): marks a method handed to native code; the
// game puts it only on its Steam warning hook. It does nothing here.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
