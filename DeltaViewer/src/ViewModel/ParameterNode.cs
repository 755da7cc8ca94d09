using DaldaRel;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// デバイスプロパティのための機能を持ったクラス
    /// </summary>
    internal class ParameterNode : Node
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public ParameterNode(IParameter parameter, Node parent) : base(parameter, parent)
        {
            // Every device update raises both names. Subclasses that define Value and
            // SpecificParameter refresh their bindings from this.
            this.Parameter.OnParameterUpdated += ParameterUpdated;
        }

        /// <summary>
        /// デバイスプロパティが更新された時の実際の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">デバイスプロパティが更新された情報</param>
        private void ParameterUpdated(object sender, ParameterUpdatedEventArgs e)
        {
            RaisePropertyChangedEvent("SpecificParameter");
            RaisePropertyChangedEvent("Value");
        }
    }
}
