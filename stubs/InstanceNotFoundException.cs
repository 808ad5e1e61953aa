// Stand-in for the .NET Framework's System.Management.Instrumentation.InstanceNotFoundException
// (System.Core), which neither .NET Standard, current .NET nor Mono holds and no package serves.
// It carries only the constructor that the library calls.
namespace System.Management.Instrumentation
{
    internal class InstanceNotFoundException : Exception
    {
        public InstanceNotFoundException(string message)
            : base(message)
        {
        }
    }
}
