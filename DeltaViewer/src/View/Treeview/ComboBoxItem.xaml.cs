/*
 * User control whose code-behind only builds the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// ComboBoxItem.xaml の相互作用ロジック
    /// </summary>
    public partial class ComboBoxItem : UserControl
    {
        public ComboBoxItem()
        {
            InitializeComponent();
        }
    }
}
