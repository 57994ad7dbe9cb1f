using System.Collections.Generic;

namespace StateMachineNameSpace
{
    /// <summary>
    /// A state that needs resources loaded before it runs names their keys here.
    /// </summary>
    public interface IResourceDependent
    {
        IEnumerable<string> GetResourceDependencies();
    }
}
