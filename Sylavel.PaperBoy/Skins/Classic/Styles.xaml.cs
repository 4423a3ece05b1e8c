using System.Windows;
using System.Windows.Controls;

namespace Sylavel.PaperBoy.Skins.Classic
{
    /// <summary>
    /// Interaction logic for Styles.xaml
    /// </summary>
    public partial class Styles : ResourceDictionary
    {
    }
}
