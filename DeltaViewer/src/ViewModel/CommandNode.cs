/*
 * Wraps a command-type device property so a view can bind a control to it. Each read of Command
 * builds a new command that runs the device command, and each device update re-announces Command.
 * Failures are rethrown on the UI dispatcher, as in the other nodes.
 */
using DaldaRel;
using System;
using System.Windows;
using System.Windows.Input;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// デバイスプロパティのためのコマンド型の機能を持ったクラス
    /// </summary>
    internal class CommandNode : ParameterNode
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public CommandNode(DmvcmGenCommand parameter, Node parent) : base(parameter, parent)
        {
            this.SpecificParameter = parameter;
            // This adds to the base class subscription, so one update raises notices for
            // SpecificParameter, Value and Command.
            this.Parameter.OnParameterUpdated += ParameterUpdated;
        }

        public DmvcmGenCommand SpecificParameter
        {
            get;
        }
        
        /// <summary>
        /// そのデバイスプロパティにコマンドを制御させる(アクセスさせる)ための実際の処理
        /// </summary>
        public ICommand Command
        {
            get
            {
                // A new DelegateCommand is built on every read; the device is called only when the
                // command executes.
                return new DelegateCommand(() => {
                    try
                    {
                        this.SpecificParameter.Execute();
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { throw new InvalidOperationException($"cannot execute {displayName}") { Data = { { "Warn", null } } }; }));
                    }
                });
            }
        }

        /// <summary>
        /// 当該デバイスプロパティが更新された時の実際の処理 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">デバイスプロパティが更新された情報</param>
        private void ParameterUpdated(object sender, ParameterUpdatedEventArgs e)
        {
            // Re-raising Command makes bindings fetch a fresh command object.
            RaisePropertyChangedEvent(nameof(Command));
        }
    }
}
