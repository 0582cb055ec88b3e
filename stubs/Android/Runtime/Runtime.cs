// Stand-in for the Android runtime's JNI handle ownership and Java name registration (Android.Runtime), written for this project.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// What a managed wrapper does with the Java handle it is given. The stand-in has no handles.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>
    /// Gives a managed type its Java name (with slashes), which layouts use as an element name (with dots).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
