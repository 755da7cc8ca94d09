/*
 * User control whose code-behind only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// TextItem.xaml の相互作用ロジック
    /// </summary>
    public partial class TextItem : UserControl
    {
        public TextItem()
        {
            InitializeComponent();
        }
    }
}
