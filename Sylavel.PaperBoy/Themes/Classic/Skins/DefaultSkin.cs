/*
 * Describes a skin named "Default" that adds no resources: each read of ApplicationResources
 * returns a new, empty ResourceDictionary.
 */
using System.Windows;
using System.Windows.Controls;
using Sylavel.PaperBoy.UI;

namespace Sylavel.PaperBoy.Themes.Classic.Skins
{
    public class DefaultSkin : ISkin
    {
        ResourceDictionary ISkin.ApplicationResources
        {
            get { return new ResourceDictionary(); }
        }

        string ISkin.Name
        {
            get { return "Default"; }
        }

        string ISkin.Description
        {
            get { return "Skin using default Windows theme"; }
        }
    }
}
