/*
 * Code-behind for a user control; the constructor just loads the layout that its XAML declares.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// FloatRangedValueItem.xaml の相互作用ロジック
    /// </summary>
    public partial class FloatRangedValueItem : UserControl
    {
        public FloatRangedValueItem()
        {
            InitializeComponent();
        }
    }
}
