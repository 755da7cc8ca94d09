/*
 * Exposes an integer device property as a string shaped by its representation: true/false,
 * hexadecimal, dotted IPv4 address, or the parameter's own text. Parameters whose names contain
 * IPAddress or SubnetMask count as addresses. They show dotted under the hex representation and
 * are parsed from dotted text on write. Writes go through the parameter's FromString, and failures
 * are rethrown on the UI dispatcher.
 */
using DaldaRel;
using System;
using System.Linq;
using System.Net;
using System.Windows;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// デバイスプロパティのための機能を持ったクラス
    /// </summary>
    internal class IntegerNode : ParameterNode
    {
        bool isIP;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parameters">コピー元となるデバイスプロパティ</param>
        /// <param name="parent">親ノード</param>
        public IntegerNode(DmvcmGenInteger parameter, Node parent) : base(parameter, parent)
        {
            this.SpecificParameter = parameter;
            // Detection is by name only, so any parameter whose name contains either text takes
            // the address path in the setter, whatever its representation.
            this.isIP = this.SpecificParameter.Name.Contains("IPAddress") || this.SpecificParameter.Name.Contains("SubnetMask");
        }

        /// <summary>
        /// 表示される文字列データ
        /// 選択できないカメラの場合，nullを返す
        /// </summary>
        public string Value
        {
            get
            {
                if (this.SpecificParameter.IsReadable)
                {
                    switch (this.SpecificParameter.Representation)
                    {
                        case DmvcmGenRepresentation.Boolean:
                            return (this.SpecificParameter.ValueInt32 != 0).ToString();
                        case DmvcmGenRepresentation.HexNumber:
                            if (isIP)
                            {
                                // GetBytes yields the low byte first on little-endian machines;
                                // reversing puts the highest byte first, in the order IPAddress
                                // reads. For example, 0xC0A80001 becomes 192.168.0.1.
                                return new IPAddress(BitConverter.GetBytes(this.SpecificParameter.ValueInt32).Reverse().ToArray()).ToString();
                            }
                            else
                            {
                                // Prints uppercase without padding, for example 255 as 0xFF; a
                                // negative value prints as two's complement, so -1 gives
                                // 0xFFFFFFFF.
                                return string.Format("0x{0:X}", this.SpecificParameter.ValueInt32);
                            }
                        case DmvcmGenRepresentation.IPV4Address:
                            // The highest byte is the first octet, as in the hex branch above and
                            // the setter.
                            return new IPAddress(BitConverter.GetBytes(this.SpecificParameter.ValueInt32).Reverse().ToArray()).ToString();
                        case DmvcmGenRepresentation.Linear:
                        case DmvcmGenRepresentation.Undefined:
                        default:
                            // Linear, Undefined and any other representation use the parameter's
                            // own ToString.
                            return this.SpecificParameter.ToString();
                    }
                }

                // ここにはルート要素や取得不可能なデータ要素が来る
                return null;
            }
            set
            {
                try
                {
                    if (isIP)
                    {
                        uint address = BitConverter.ToUInt32(IPAddress.Parse(value).GetAddressBytes().Reverse().ToArray(), 0);
                        this.SpecificParameter.FromString(address.ToString());

                    }
                    else
                    {
                        this.SpecificParameter.FromString(value);
                    }
                    // The notice is raised only after a successful write.
                    RaisePropertyChangedEvent(nameof(Value));
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { throw new InvalidOperationException($"cannot set {displayName} as {value}") { Data = { { "Warn", null } } }; }));
                }
            }
        }

        /// <summary>
        /// DMVCM配布の属性のUnit
        /// </summary>
        public string Unit { get { return this.SpecificParameter.Unit; } }
        
        public DmvcmGenInteger SpecificParameter
        {
            get;
        }
    }
}
