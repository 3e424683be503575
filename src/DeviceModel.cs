/*
 * Holds one device's settings as bindable properties for an MvvmLight view: network identity
 * (Name, Url, ports, MAC, mask, DNS, gateway, MultiIp, MultiPort), DevType, Channel, a selection
 * flag, and zoom and X/Y offset values, each with a minimum and a maximum. Every property follows
 * one pattern: a backing field, a getter, and a setter that returns early on an equal value and
 * otherwise hands the field to Set, which stores it and raises PropertyChanged. No setter checks a
 * value against another property, so this class enforces no ranges and no rules between fields.
 */
using GalaSoft.MvvmLight;

namespace PCB_Client
{
    /// <summary>
    /// 设备信息返回对象
    /// </summary>
    public class DeviceModel : ViewModelBase
    {
        /// <summary>
        /// Nothing runs here beyond the field initialisers. Strings start empty, IsChosen starts
        /// false, most numbers start at zero, and the zoom and offset bounds start at the defaults
        /// given with their fields.
        /// </summary>
        public DeviceModel()
        {
        }

        #region Description

        /// <summary>
        /// The property name as a string, for callers that need it without a lambda. The setter
        /// below does not use it, so renaming Name means changing this constant by hand.
        /// </summary>
        public const string NamePropertyName = "Name";

        /// <summary>
        /// Starts as an empty string, not null, but the setter accepts null: assigning null to a
        /// non-empty Name passes the check and stores null.
        /// </summary>
        private string name = string.Empty;
        /// <summary>
        /// Gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // String != compares text, not references, so assigning an equal name held in a
                // different string instance raises no PropertyChanged.
                if (value != name)
                {
                    // Set writes through the ref, so the field already holds the new value when
                    // the event fires. It takes the property name from the lambda, so a handler
                    // that reads Name sees the update.
                    Set<string>(() => Name, ref name, value);
                }
            }
        }

        #endregion

        #region Description

        public const string UrlPropertyName = "Url";

        private string url = string.Empty;
        /// <summary>
        /// Gets the Url property.
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }

            set
            {
                // No format check: any text, including a bare host name or an empty string, is
                // stored as given.
                if (value != url)
                {
                    Set<string>(() => Url, ref url, value);
                }
            }
        }

        #endregion

        #region Description

        public const string PortPropertyName = "Port";

        /// <summary>
        /// ushort limits the value to 0..65535, so an int must be cast before it reaches this
        /// setter. 0 is also the default, so a port that was never set reads as 0.
        /// </summary>
        private ushort port;
        /// <summary>
        /// Gets the Port property.
        /// </summary>
        public ushort Port
        {
            get
            {
                return port;
            }

            set
            {
                if (value != port)
                {
                    Set<ushort>(() => Port, ref port, value);
                }
            }
        }

        #endregion

        #region Description

        public const string DevTypePropertyName = "DevType";

        /// <summary>
        /// Any int is stored; this class defines no allowed set of type codes.
        /// </summary>
        private int devType;
        /// <summary>
        /// Gets the DevType property.
        /// </summary>
        public int DevType
        {
            get
            {
                return devType;
            }

            set
            {
                if (value != devType)
                {
                    Set<int>(() => DevType, ref devType, value);
                }
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// The only property with no name constant; its notification still carries the name taken
        /// from the lambda.
        /// </summary>
        private bool isChosen;
        /// <summary>
        /// Gets the IsChosen property.
        /// </summary>
        public bool IsChosen
        {
            get
            {
                return isChosen;
            }

            set
            {
                if (value != isChosen)
                {
                    Set<bool>(() => IsChosen, ref isChosen, value);
                }
            }
        }

        #endregion

        #region Description

        public const string MACPropertyName = "MAC";

        /// <summary>
        /// Kept as free text with no separator or length rule.
        /// </summary>
        private string mac = string.Empty;
        /// <summary>
        /// Gets the MAC property.
        /// </summary>
        public string MAC
        {
            get
            {
                return mac;
            }

            set
            {
                if (value != mac)
                {
                    Set<string>(() => MAC, ref mac, value);
                }
            }
        }

        #endregion

        #region Description

        public const string WebPortPropertyName = "WebPort";

        /// <summary>
        /// Same 0..65535 range and zero default as Port. The two are independent, so equal values
        /// are accepted.
        /// </summary>
        private ushort webPort;
        /// <summary>
        /// Gets the WebPort property.
        /// </summary>
        public ushort WebPort
        {
            get
            {
                return webPort;
            }

            set
            {
                if (value != webPort)
                {
                    Set<ushort>(() => WebPort, ref webPort, value);
                }
            }
        }

        #endregion

        #region Description

        public const string NetMaskPropertyName = "NetMask";

        /// <summary>
        /// NetMask, DNS and GateWay are plain text; nothing here parses them as addresses or checks
        /// that they fit together.
        /// </summary>
        private string netmask = string.Empty;
        /// <summary>
        /// Gets the NetMask property.
        /// </summary>
        public string NetMask
        {
            get
            {
                return netmask;
            }

            set
            {
                if (value != netmask)
                {
                    Set<string>(() => NetMask, ref netmask, value);
                }
            }
        }

        #endregion

        #region Description

        public const string DNSPropertyName = "DNS";

        private string dns = string.Empty;
        /// <summary>
        /// Gets the DNS property.
        /// </summary>
        public string DNS
        {
            get
            {
                return dns;
            }

            set
            {
                if (value != dns)
                {
                    Set<string>(() => DNS, ref dns, value);
                }
            }
        }

        #endregion

        #region Description

        public const string GateWayPropertyName = "GateWay";

        private string gateway = string.Empty;
        /// <summary>
        /// Gets the GateWay property.
        /// </summary>
        public string GateWay
        {
            get
            {
                return gateway;
            }

            set
            {
                if (value != gateway)
                {
                    Set<string>(() => GateWay, ref gateway, value);
                }
            }
        }

        #endregion

        #region Description

        public const string MultiIpPropertyName = "MultiIp";

        /// <summary>
        /// MultiIp and MultiPort are separate values: setting one leaves the other unchanged, and
        /// neither is checked against the other.
        /// </summary>
        private string multiIp = string.Empty;
        /// <summary>
        /// Gets the MultiIp property.
        /// </summary>
        public string MultiIp
        {
            get
            {
                return multiIp;
            }

            set
            {
                if (value != multiIp)
                {
                    Set<string>(() => MultiIp, ref multiIp, value);
                }
            }
        }

        #endregion

        #region Description

        public const string MultiPortPropertyName = "MultiPort";

        private ushort multiPort;
        /// <summary>
        /// Gets the MultiPort property.
        /// </summary>
        public ushort MultiPort
        {
            get
            {
                return multiPort;
            }

            set
            {
                if (value != multiPort)
                {
                    Set<ushort>(() => MultiPort, ref multiPort, value);
                }
            }
        }

        #endregion

        #region Description

        public const string ChannelPropertyName = "Channel";

        /// <summary>
        /// Plain int with a zero default; no lower or upper limit is applied.
        /// </summary>
        private int channel;
        /// <summary>
        /// Gets the Channel property.
        /// </summary>
        public int Channel
        {
            get
            {
                return channel;
            }

            set
            {
                if (value != channel)
                {
                    Set<int>(() => Channel, ref channel, value);
                }
            }
        }

        #endregion

        #region Description

        public const string ZoomValuePropertyName = "ZoomValue";

        /// <summary>
        /// Starts at 0, which equals the default ZoomMinimum and lies below the default ZoomMaximum
        /// of 5.
        /// </summary>
        private double _zoomValue;
        /// <summary>
        /// Gets the ZoomValue property.
        /// </summary>
        public double ZoomValue
        {
            get
            {
                return _zoomValue;
            }

            set
            {
                // Exact double comparison: a value that differs only in its last bit still counts
                // as a change and raises the event.
                if (value != _zoomValue)
                {
                    Set<double>(() => ZoomValue, ref _zoomValue, value);
                }
            }
        }

        #endregion

        #region Description

        public const string ZoomMaximumPropertyName = "ZoomMaximum";

        /// <summary>
        /// Default upper bound is 5. Neither this setter nor ZoomValue's clamps anything: with
        /// these defaults, setting ZoomValue to 8 stores 8, and ZoomMaximum can be set below
        /// ZoomMinimum.
        /// </summary>
        private double _zoomMaximum = 5;
        /// <summary>
        /// Gets the ZoomMaximum property.
        /// </summary>
        public double ZoomMaximum
        {
            get
            {
                return _zoomMaximum;
            }

            set
            {
                if (value != _zoomMaximum)
                {
                    Set<double>(() => ZoomMaximum, ref _zoomMaximum, value);
                }
            }
        }

        #endregion

        #region Description

        public const string ZoomMinimumPropertyName = "ZoomMinimum";

        /// <summary>
        /// Default lower bound is 0; a negative minimum is allowed, since the setter takes any
        /// double.
        /// </summary>
        private double _zoomMinimum;
        /// <summary>
        /// Gets the ZoomMinimum property.
        /// </summary>
        public double ZoomMinimum
        {
            get
            {
                return _zoomMinimum;
            }

            set
            {
                if (value != _zoomMinimum)
                {
                    Set<double>(() => ZoomMinimum, ref _zoomMinimum, value);
                }
            }
        }

        #endregion

        #region Description

        public const string XDistancePropertyName = "XDistance";

        /// <summary>
        /// Starts at 0, the midpoint of the default X bounds.
        /// </summary>
        private double xDistance;
        /// <summary>
        /// Gets the XDistance property.
        /// </summary>
        public double XDistance
        {
            get
            {
                return xDistance;
            }

            set
            {
                if (value != xDistance)
                {
                    Set<double>(() => XDistance, ref xDistance, value);
                }
            }
        }

        #endregion

        #region Description

        public const string XDistanceMaximumPropertyName = "XDistanceMaximum";

        /// <summary>
        /// Together with XDistanceMinimum's -300, this gives a span of 600 centred on zero.
        /// XDistance itself is stored unchanged even if it falls outside that span.
        /// </summary>
        private double xDistanceMaximum = 300;
        /// <summary>
        /// Gets the XDistanceMaximum property.
        /// </summary>
        public double XDistanceMaximum
        {
            get
            {
                return xDistanceMaximum;
            }

            set
            {
                if (value != xDistanceMaximum)
                {
                    Set<double>(() => XDistanceMaximum, ref xDistanceMaximum, value);
                }
            }
        }

        #endregion

        #region Description

        public const string XDistanceMinimumPropertyName = "XDistanceMinimum";

        private double xDistanceMinimum = -300;
        /// <summary>
        /// Gets the XDistanceMinimum property.
        /// </summary>
        public double XDistanceMinimum
        {
            get
            {
                return xDistanceMinimum;
            }

            set
            {
                if (value != xDistanceMinimum)
                {
                    Set<double>(() => XDistanceMinimum, ref xDistanceMinimum, value);
                }
            }
        }

        #endregion

        #region Description

        public const string YDistancePropertyName = "YDistance";

        /// <summary>
        /// Starts at 0, the midpoint of the default Y bounds.
        /// </summary>
        private double yDistance;
        /// <summary>
        /// Gets the YDistance property.
        /// </summary>
        public double YDistance
        {
            get
            {
                return yDistance;
            }

            set
            {
                if (value != yDistance)
                {
                    Set<double>(() => YDistance, ref yDistance, value);
                }
            }
        }

        #endregion

        #region Description

        public const string YDistanceMaximumPropertyName = "YDistanceMaximum";

        /// <summary>
        /// With -50 from YDistanceMinimum, the default Y span is 100, one sixth of the 600-wide X
        /// span.
        /// </summary>
        private double yDistanceMaximum = 50;
        /// <summary>
        /// Gets the YDistanceMaximum property.
        /// </summary>
        public double YDistanceMaximum
        {
            get
            {
                return yDistanceMaximum;
            }

            set
            {
                if (value != yDistanceMaximum)
                {
                    Set<double>(() => YDistanceMaximum, ref yDistanceMaximum, value);
                }
            }
        }

        #endregion

        #region Description

        public const string YDistanceMinimumPropertyName = "YDistanceMinimum";

        private double yDistanceMinimum = -50;
        /// <summary>
        /// Gets the YDistanceMinimum property.
        /// </summary>
        public double YDistanceMinimum
        {
            get
            {
                return yDistanceMinimum;
            }

            set
            {
                if (value != yDistanceMinimum)
                {
                    Set<double>(() => YDistanceMinimum, ref yDistanceMinimum, value);
                }
            }
        }

        #endregion
    }
}
