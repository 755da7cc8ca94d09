/*
 * User control code-behind that only loads its XAML layout on construction.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// FloatTextItem.xaml の相互作用ロジック
    /// </summary>
    public partial class FloatTextItem : UserControl
    {
        public FloatTextItem()
        {
            InitializeComponent();
        }
    }
}
