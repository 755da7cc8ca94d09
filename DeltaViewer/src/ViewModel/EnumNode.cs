/*
 * Exposes an enumeration device property as display strings. It keeps a map from each available
 * entry's value string to its display name: reads look up the current value in it, and writes
 * search the entries for a matching display name. The map is rebuilt at construction, when a
 * lookup fails, and when a device update changes which entries are available. Each rebuild assigns
 * a new dictionary, which announces EntryDisplayNames so bound lists refresh.
 */
using DaldaRel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// デバイスプロパティのための列挙型の機能を持ったクラス
    /// </summary>
    internal class EnumNode : ParameterNode
    {
        /// <summary>
        /// Backing store for EntryDisplayNames; the shown code replaces it whole and never edits it
        /// in place.
        /// </summary>
        Dictionary<string, string> entryDisplayNames;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public EnumNode(DmvcmGenEnum parameter, Node parent) : base(parameter, parent)
        {
            this.SpecificParameter = parameter;
            CreateEntryDisplayNames();
            this.Parameter.OnParameterUpdated += ParameterUpdated;
        }

        /// <summary>
        /// 実際に表示される列挙型データの文字列
        /// </summary>
        public string Value
        {
            get
            {
                try
                {
                    // A current value missing from the map makes the indexer throw
                    // KeyNotFoundException. The catch rebuilds the map once and retries, and a
                    // second failure propagates out of the getter.
                    return this.SpecificParameter.IsReadable ? this.EntryDisplayNames[this.SpecificParameter.ValueString] : null;
                }
                catch (Exception)
                {
                    CreateEntryDisplayNames();
                    return this.SpecificParameter.IsReadable ? this.EntryDisplayNames[this.SpecificParameter.ValueString] : null;
                }
            }
            set
            {
                try
                {
                    // Matches by display name over all entries, including unavailable ones, and
                    // the first match wins. No match throws into the same catch as a device
                    // failure.
                    foreach (var entry in this.SpecificParameter.Entry)
                    {
                        if (entry.DisplayName == value)
                        {
                            this.SpecificParameter.ValueString = entry.ValueString;
                            RaisePropertyChangedEvent(nameof(Value));
                            return;
                        }
                    }
                    throw new InvalidOperationException("cannot get valid value string");
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { throw new InvalidOperationException($"cannot set {displayName} as {value}") { Data = { { "Warn", null } } }; }));
                }
            }
        }
      
        /// <summary>
        /// エントリ(表示値,表示される文字列)の値のハッシュ表
        /// 選択肢は列挙型の種類だけだけど，選択肢が使用できるかは，現在選択されている値によって変化する
        /// </summary>
        public Dictionary<string, string> EntryDisplayNames
        {
            get
            {
                return entryDisplayNames;
            }
            set
            {
                entryDisplayNames = value;
                RaisePropertyChangedEvent(nameof(EntryDisplayNames));
            }
        }

        public DmvcmGenEnum SpecificParameter
        {
            get;
        }

        /// <summary>
        /// 当該デバイスプロパティが更新された時の実際の処理 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">デバイスプロパティが更新された情報</param>
        private void ParameterUpdated(object sender, ParameterUpdatedEventArgs e)
        {
            //初期の値でのエントリのユーザーに見える値
            var newEntryCount = 0;

            // Rebuilds when an available entry is missing from the map or the count of available
            // entries differs from the map size. For example, with map {A, B}, if A, B and C
            // become available, C is missing; if only A stays available, the count 1 differs from
            // 2.
            foreach (var entry in this.SpecificParameter.Entry)
            {
                if(entry.IsAvailable)
                {
                    newEntryCount++;
                    if (!this.EntryDisplayNames.ContainsKey(entry.ValueString))
                    {
                        CreateEntryDisplayNames();
                        return;
                    }
                }
            }

            if (this.EntryDisplayNames.Count != newEntryCount)
            {
                CreateEntryDisplayNames();
                return;
            }
        }

        /// <summary>
        /// エントリ(表示値,表示される文字列)の値のハッシュ表を再生成する
        /// </summary>
        private void CreateEntryDisplayNames()
        {
            // Capacity is sized for all entries although only available ones are added; Add throws
            // if two available entries share a value string.
            var entryDisplayNames = new Dictionary<string, string>(this.SpecificParameter.Entry.Count);
            foreach (var entry in this.SpecificParameter.Entry)
            {
                if(entry.IsAvailable)
                {
                    entryDisplayNames.Add(entry.ValueString, entry.DisplayName);
                }
            }

            this.EntryDisplayNames = entryDisplayNames;
        }
    }
}
