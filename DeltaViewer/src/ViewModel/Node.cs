/*
 * Base for entries shown in combo and list boxes. It holds the device property and caches its
 * display name at construction for the subclasses' error messages. It also links to a parent node,
 * from which it computes depth.
 */
using DaldaRel;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// コンボボックスやリストボックスに表示する要素に，共通に必要な機能を持っているクラス
    /// </summary>
    internal class Node : ObservableObject
    {
        /// <summary>
        /// Copied once in the constructor, so later changes to the parameter's DisplayName do not
        /// show in messages.
        /// </summary>
        protected string displayName;
        private Node parent;

        /// <summary>
        /// ルート要素のノードを生成するコンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        public Node(IParameter parameter) : this(parameter, null) { }

        /// <summary>
        /// 任意要素のノードを生成するコンストラクタ
        /// 一般的には，DMVCMの属性値がここで来ます
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        public Node(IParameter parameter, Node parent)
        {
            this.Parameter = parameter;
            this.parent = parent;
            this.displayName = Parameter.DisplayName;
        }

        /// <summary>
        /// ノードの階層の深さを取得する
        /// </summary>
        /// <returns>ノードの階層の深さ</returns>
        public int Level
        {
            // Recurses up the parent chain on every read: a root is 0, its child 1, a grandchild
            // 2.
            get
            {
                if (parent == null)
                {
                    return 0;
                }
                else
                {
                    return parent.Level + 1;
                }
            }
        }

        public IParameter Parameter { get; }
    }
}
