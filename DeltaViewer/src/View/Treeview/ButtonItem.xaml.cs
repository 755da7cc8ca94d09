/*
 * User control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// ButtonItem.xaml の相互作用ロジック
    /// </summary>
    public partial class ButtonItem : UserControl
    {
        public ButtonItem()
        {
            InitializeComponent();
        }
    }
}
