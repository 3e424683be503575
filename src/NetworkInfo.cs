/*
 * Plain holder for one network adapter's details: description, id, name, interface type, speed,
 * operational status, MAC address, an availability flag, and lists of IP, netmask, gateway and DNS
 * addresses. Every property is a bare get/set over a field, with no change notification and no
 * validation. Speed, interface type and status are kept as text.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Collections.Generic;

namespace PCB_Client
{
    public class NetworkInfo
    {
        string  description;
        string  id;
        string  name;
        string networkInterfaceType;
        /// <summary>
        /// Speed is text, so comparing two adapters by speed compares strings, not numbers: "100"
        /// orders before "9".
        /// </summary>
        string speed;
        string operationalStatus;
        string macAddress;
        bool isNetworkAvailable;
        /// <summary>
        /// The four lists are created in the constructor, so a new instance holds empty lists
        /// rather than null. A setter can still replace any of them with null.
        /// </summary>
        List<string> ipAddresses;
        List<string> netmaskAddresses;
        List<string> gatewayAddresses;
        List<string> dnsAddresses;
        public NetworkInfo()
        {
            ipAddresses = new List<string>();
            netmaskAddresses = new List<string>();
            gatewayAddresses = new List<string>();
            dnsAddresses = new List<string>();
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }


        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }

        }
        public string NetworkInterfaceType
        {
            get
            {
                return networkInterfaceType;
            }
            set
            {
                networkInterfaceType = value;
            }
        }

        public string Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }

        }

        public string OperationalStatus
        {
            get
            {
                return operationalStatus;
            }
            set
            {
                operationalStatus = value;
            }

        }
        public string MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                macAddress = value;
            }

        }
        public bool IsNetworkAvailable
        {
            get
            {
                return isNetworkAvailable;
            }
            set
            {
                isNetworkAvailable = value;
            }
        }


        public List<string> IPAddresses
        {
            get
            {
                // Returns the stored list itself, so a caller that adds to it changes this
                // object's contents without going through the setter.
                return ipAddresses;
            }
            set
            {
                // Stores the given reference, not a copy, so later changes to the caller's list
                // show up here. The other three list setters work the same way.
                ipAddresses = value;
            }

        }
        public List<string> NetmaskAddresses
        {
            get
            {
                return netmaskAddresses;
            }
            set
            {
                netmaskAddresses = value;
            }
        }

        public List<string> GatewayAddresses
        {
            get
            {
                return gatewayAddresses;
            }
            set
            {
                gatewayAddresses = value;
            }
        }

        public List<string> DnsAddresses
        {
            get
            {
                return dnsAddresses;
            }

            set
            {
                dnsAddresses = value;
            }
        }
    }
}
