/*
 * Declares a binding that reacts to context changes and exposes the paths it references.
 */
using System.Collections.Generic;

namespace EZData
{
    public interface IBinding
    {
        void OnContextChange();
        IList<string> ReferencedPaths { get; }
    }
}
