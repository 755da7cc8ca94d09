/*
 * Exposes a boolean device property as a nullable bool for binding: null while the device reports
 * it unreadable, otherwise its value. Writes go to the device and then raise a change notice.
 */
using DaldaRel;
using System;
using System.Windows;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// 真偽値のデバイスプロパティのための機能を持ったクラス
    /// </summary>
    internal class BooleanNode : ParameterNode
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public BooleanNode(DmvcmGenBoolean parameter, Node parent) : base(parameter, parent)
        {
            this.SpecificParameter = parameter;
        }

        /// <summary>
        /// 三値論理型にマッピングされた，もしくはnull（取得不可能）である真偽値データ
        /// </summary>
        public bool? Value
        {
            get
            {
                if (!this.SpecificParameter.IsReadable)
                {
                    return null;
                }
                else
                {
                    return this.SpecificParameter.Value;
                }
            }
            set
            {
                try
                {
                    // Assigning null fails on the cast and lands in the catch below, like any
                    // device failure.
                    this.SpecificParameter.Value = (bool)value;
                    RaisePropertyChangedEvent(nameof(Value));
                }
                catch (Exception)
                {
                    // The exception is thrown inside a dispatcher callback, so it surfaces on the
                    // UI thread outside this setter, with a "Warn" entry in its Data.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { throw new InvalidOperationException($"cannot set {displayName} as {value}") { Data = { { "Warn", null } } }; }));
                }
            }
        }

        public DmvcmGenBoolean SpecificParameter
        {
            get;
        }
    }
}
