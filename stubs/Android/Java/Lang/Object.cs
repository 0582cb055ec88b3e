// Stand-in for the Java object base class of the Android bindings (Java.Lang), written for this project.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of every bound Java type. The stand-in has no Java peer, so disposing releases nothing.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
