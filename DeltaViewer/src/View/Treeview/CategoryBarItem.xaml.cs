/*
 * User control code-behind; its constructor does nothing beyond loading the layout from its XAML.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// CategoryBarItem.xaml の相互作用ロジック
    /// </summary>
    public partial class CategoryBarItem : UserControl
    {
        public CategoryBarItem()
        {
            InitializeComponent();
        }
    }
}
