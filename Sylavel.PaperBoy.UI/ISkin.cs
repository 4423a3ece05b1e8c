/*
 * Contract a skin implements: a name, a description and its application resources.
 */
using System.Windows;

namespace Sylavel.PaperBoy.UI
{
    public interface ISkin
    {
        ResourceDictionary ApplicationResources { get; }
        
        string Name { get; }

        string Description { get; }
    }
}
