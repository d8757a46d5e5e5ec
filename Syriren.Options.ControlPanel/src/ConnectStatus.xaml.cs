/*
 * Shows the engine's network probe results as a read-only settings group. Load asks the engine's
 * tools for a VNS_PUNCH_INFO record and, on a zero result, wraps it in NetInfo and sets that as
 * the DataContext, so the XAML bindings read its formatted string properties. Save writes nothing
 * back. Two images act as a toggle that expands or collapses the spMore details panel, and the
 * filter-text handler drives the same toggle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.Coree;
using Syriren.Net;

namespace Syriren.Options.ControlPanel
{
    public partial class ConnectStatus : UserControl, ISettingGroup
    {
        public ConnectStatus()
        {
            // LessInfo must run after InitializeComponent, because imgMore, imgLess and spMore are
            // only assigned there; the page opens with its details collapsed.
            InitializeComponent();
            LessInfo();
        }

        public bool Load(ICoreEngine engine)
        {
            VNS_PUNCH_INFO info;
            // Zero means success; any other value leaves the previous _netInfo and DataContext in
            // place and makes Load return false.
            var hr = engine.Tools.GetNetworkInfo(out info);
            var succeeded = (hr == 0);
            if(succeeded)
            {
                _netInfo = new NetInfo(info);
                this.DataContext = _netInfo;
            }
            return succeeded;
        }

        public bool Save(ICoreEngine engine)
        {
            // Nothing is written back to the engine, so this group always reports a successful
            // save.
            return true;
        }

        public SettingGroups ID
        {
            get { return SettingGroups.ConnectStatus; }
        }
        
        private NetInfo _netInfo;
        #region NetInfo
        /// <summary>
        /// Each property formats one field of the wrapped record into display text at the moment
        /// the binding reads it.
        /// </summary>
        public class NetInfo
        {
            private VNS_PUNCH_INFO _info;
            public string PublicIP
            {
                get { return IPAddress.toString(_info.public_udp_addr); }
            }
            public string PublicPort
            {
                get { return _info.public_udp_port.ToString(); }
            }

            public string LocalIP
            {
                get { return IPAddress.toString(_info.local_udp_addr); }
            }
            public string LocalPort
            {
                get { return _info.local_udp_port.ToString(); }
            }
            /// <summary>
            /// UPnP reads as supported or not supported, and port mapping as available or not
            /// available; the flags below go through BoolToString as yes or no.
            /// </summary>
            public string UPnP
            {
                get { return _info.upnp ? "支持" : "不支持"; }
            }
            public string PortMapping
            {
                get { return _info.port_mapping ? "可用" : "不可用"; }
            }
            public string NatType
            {
                get 
                {
                    // Only codes 1 through 5 index the table, giving OPEN, CONE, RESTRICTED, PORT
                    // or SYM; for example, 3 gives RESTRICTED, while 0 or 6 gives the unknown-type
                    // text.
                    if (_info.nat_type >= 1 && 
                        _info.nat_type <= 5)
                    {
                        return _natTypes[_info.nat_type];
                    }
                    else
                    {
                        return "未知类型";
                    }
                }
            }
            public string BizTrans
            {
                get { return BoolToString(_info.biz_trans); }
            }
            public string DstipRelated
            {
                get { return BoolToString(_info.dstip_related); }
            }
            public string IPPool
            {
                get { return BoolToString(_info.ip_pool); }
            }
            public string SamePort
            {
                get { return BoolToString(_info.same_port); }
            }
            public string DHCP
            {
                // The flag is inverted, so a record with static_ip false shows yes for DHCP.
                get { return BoolToString(!_info.static_ip); }
            }
            public string CheckSum
            {
                get { return BoolToString(_info.check_sum); }
            }

            public string DeltaType
            {
                get {
                    // Any code not listed here, including 0, falls through to the unknown text.
                    switch (_info.delta_type)
                    {
                        case 1 : return "Hash4";
                        case 4 : return "Plusx";
                        case 2 : return "Hash0";
                        case 3 : return "Hash2";
                        case 5 : return "Hash0ChangePort";
                        case 6 : return "Plusx2";
                        case 62: return "Null53";
                        case 63: return "Null668";
                    }
                    return "未知";
                }
            }

            public UInt32 DeltaValue
            {
                get { return _info.delta_value; }
            }
            public UInt32 PluscValue
            {
                get { return _info.plusx_value; }
            }

            public string TTL
            {
                // A TTL of exactly 4 is shown as unknown instead of a number; every other value is
                // printed as is.
                get { return (_info.ttl == 4) ? "未知" : _info.ttl.ToString(); }
            }

            public string TcpPorts
            {
                // Needs at least four entries in tcp_ports; for example, ports 1, 2, 3 and 4 give
                // the text "1,2,3,4".
                get {return
                    String.Format("{0},{1},{2},{3}", 
                        _info.tcp_ports[0],
                        _info.tcp_ports[1],
                        _info.tcp_ports[2],
                        _info.tcp_ports[3]);}
            }

            /// <summary>
            /// Index 0 is an empty placeholder, so a NAT code can index the array directly.
            /// </summary>
            private String[] _natTypes = new String[] { "", 
                "OPEN", "CONE", "RESTRICTED", 
                "PORT", "SYM", "SYM_FW", 
                "UDP_FW", "BLOCKED" };

            public NetInfo(VNS_PUNCH_INFO info)
            {
                _info = info;
            }

            private string BoolToString(bool value)
            {
                return value ? "是" : "否";
            }
        }

        #endregion        

        #region EventHandler

        private void imgMore_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MoreInfo();
        }

        private void imgLess_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LessInfo();
        }

        #endregion

        #region Private Methods

        private void MoreInfo()
        {
            // The images swap so that only the control that reverses the current state is visible.
            imgMore.Visibility = Visibility.Collapsed;
            imgLess.Visibility = Visibility.Visible;
            spMore.Visibility = Visibility.Visible;
        }
        private void LessInfo()
        {
            imgLess.Visibility = Visibility.Collapsed;
            imgMore.Visibility = Visibility.Visible;
            spMore.Visibility = Visibility.Collapsed;
        }
        
        private void FilterTextChanged(object sender, System.EventArgs e)
        {
            // An empty filter collapses the details, and any filter text expands them.
            if (this.mainSettingGrid.FilterText == String.Empty)
            {
                LessInfo();
            }
            else
            {
                MoreInfo();
            }
        }

        #endregion
    }
}
