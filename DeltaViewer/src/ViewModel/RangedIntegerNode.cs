using DaldaRel;
using System;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// デバイスプロパティのための機能を持ったクラス
    /// </summary>
    internal class RangedIntegerNode : IntegerNode
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public RangedIntegerNode(DmvcmGenInteger parameter, Node parent) : base(parameter, parent)
        {
            // The base class has already subscribed its own handler, so an update raises the base
            // names and then the range names.
            this.Parameter.OnParameterUpdated += ParameterUpdated;
        }

        /// <summary>
        /// 当該デバイスプロパティが取りうる最大値
        /// </summary>
        public double Max
        {
            get 
            {
                // Adds a small value when the range is empty so Max is never at or below Min: a
                // millionth of a billionth of Max, more than the gap to the next double, or
                // Double.Epsilon at 0.
                if (this.SpecificParameter.Max <= this.SpecificParameter.Min)
                {
                    return this.SpecificParameter.Max + Math.Max(Math.Abs((double)this.SpecificParameter.Max) * 1e-15, Double.Epsilon);
                }else
                {
                    return this.SpecificParameter.Max;
                }
            }
        }

        /// <summary>
        /// 当該デバイスプロパティが取りうる最小値
        /// </summary>
        public double Min
        {
            get { return this.SpecificParameter.Min; }
        }

        /// <summary>
        /// 大きい値のシフトを行った時取る値
        /// https://msdn.microsoft.com/ja-jp/library/system.windows.controls.primitives.rangebase.largechange(v=vs.110).aspx
        ///  
        /// 座標にピクセルをマッピングし，
        /// その他にシャッター速度等の代表的な数値が入っている場合はそれをとることにする
        /// </summary>
        /// <param name="min">ある値を増加させる属性の最小値</param>
        /// <param name="max">ある値を増加させる属性の最大値</param>
        public int LargeChange
        {
            get {
                // A fixed increment is used as is; large steps are three of them but never more
                // than the whole range.
                if (this.SpecificParameter.IncMode == DmvcmGenIncMode.Fixed && this.SpecificParameter.Increment < Int32.MaxValue)
                    return (int)Math.Min(this.SpecificParameter.Max - this.SpecificParameter.Min, SmallChange*3);
                else
                    return (int)Math.Max((this.SpecificParameter.Max - this.SpecificParameter.Min) / 30, SmallChange);
            }
        }

        /// <summary>
        /// 小さい値のシフトを行った時取る値
        /// https://msdn.microsoft.com/ja-jp/library/system.windows.controls.primitives.rangebase.smallchange(v=vs.110).aspx
        /// 
        /// 座標にピクセルをマッピングし，
        /// その他にシャッター速度等の代表的な数値が入っている場合はそれをとることにする
        /// </summary>
        /// <param name="min">ある値を増加させる属性の最小値</param>
        /// <param name="max">ある値を増加させる属性の最大値</param>
        /// <returns>マックスとミニマムに従った大きい値</returns>
        public int SmallChange
        {
            get {
                if (this.SpecificParameter.IncMode == DmvcmGenIncMode.Fixed && this.SpecificParameter.Increment < Int32.MaxValue)
                    return (int)this.SpecificParameter.Increment;
                else
                    return (int)Math.Max((Max - Min) / 90, 1);
            }
        }
      
        /// <summary>
        /// 当該デバイスプロパティが更新された時の実際の処理 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">デバイスプロパティが更新された情報</param>
        private void ParameterUpdated(object sender, ParameterUpdatedEventArgs e)
        {
            RaisePropertyChangedEvent(nameof(Max));
            RaisePropertyChangedEvent(nameof(Min));
            RaisePropertyChangedEvent(nameof(LargeChange));
            RaisePropertyChangedEvent(nameof(SmallChange));
        }
    }
}
