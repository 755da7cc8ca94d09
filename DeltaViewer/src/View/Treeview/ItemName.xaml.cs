/*
 * User control whose text box shrinks its font while the text wraps past one line.
 */
using System.Windows.Controls;

namespace DeltaViewer.View.Treeview
{
    /// <summary>
    /// ItemName.xaml の相互作用ロジック
    /// </summary>
    public partial class ItemName : UserControl
    {
        public ItemName()
        {
            InitializeComponent();
        }

        private void textChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox textbox = (sender as TextBox);
            if (textbox != null)
            {
                // Takes one point off per pass while the text spans several lines, and stops once
                // the size reaches 10 or less.
                while (textbox.LineCount > 1 && textbox.FontSize > 10)
                {
                    textbox.FontSize -= 1;
                }
            }
        }
    }
}
