/*
 * Code-behind for a user control; its constructor only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// RangedValueItem.xaml の相互作用ロジック
    /// </summary>
    public partial class RangedValueItem : UserControl
    {
        public RangedValueItem()
        {
            InitializeComponent();
        }
    }
}
