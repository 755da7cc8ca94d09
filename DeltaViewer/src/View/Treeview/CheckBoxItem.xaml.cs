/*
 * Code-behind for a user control whose constructor only loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// CheckBoxItem.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckBoxItem : UserControl
    {
        public CheckBoxItem()
        {
            InitializeComponent();
        }
    }
}
