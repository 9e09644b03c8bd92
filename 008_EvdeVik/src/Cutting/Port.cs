/*
 * Holds one communication port's configuration as plain properties: general settings, serial line
 * settings, file output options and a network endpoint. Static parsers turn case-insensitive text
 * into the serial enums. Each parser falls back to a fixed default instead of failing on text it
 * does not recognize. PortMap keys ports by string and finds the one flagged as default.
 */
using System;
using System.Collections.Generic;

namespace Cutting
{
    public class Port : Base
    {         
        /// <summary>
        /// Each member's value equals its rate, so casting to int gives the numeric rate.
        /// QBR_DEFAULT has the same value as QBR_9600, so the two compare equal and cannot be told
        /// apart once stored.
        /// </summary>
        public enum QBaudrate
        {
            QBR_110        = 110,
            QBR_300        = 300,
            QBR_600        = 600,
            QBR_1200       = 1200,
            QBR_2400       = 2400,
            QBR_4800       = 4800,
            QBR_9600       = 9600,
            QBR_14400      = 14400,
            QBR_19200      = 19200,
            QBR_38400      = 38400,
            QBR_56000      = 56000,
            QBR_57600      = 57600,
            QBR_115200     = 115200,
            QBR_128000     = 128000,
            QBR_256000     = 256000,
            QBR_DEFAULT    = QBR_9600,
        };
        /// <summary>
        /// QP_DEFAULT has the same value as QP_NONE, which is also the zero value of the enum.
        /// </summary>
        public enum QParity
        {
            QP_NONE   = 0,
            QP_ODD    = 1,
            QP_EVEN   = 2,
            QP_MARK   = 3,
            QP_SPACE  = 4,
            QP_DEFAULT = QP_NONE
        };
        /// <summary>
        /// The numeric values are 0 and 2, so casting a member to int does not give the stop-bit
        /// count.
        /// </summary>
        public enum QBits
        {
            QB_ONE     = 0,
            QB_TWO     = 2,
            QB_DEFAULT = QB_ONE
        };
        /// <summary>
        /// QFC_DEFAULT is XON/XOFF, matching the fallback in ParseFlowControl. The zero value that
        /// an unset field holds is QFC_NONE.
        /// </summary>
        public enum QFlowControl
        {
            QFC_NONE    = 0,
            QFC_XONXOFF = 1,
            QFC_HARDWARE= 2,
	        QFC_CTS     = 3,    
	        QFC_DSR     = 4,
            QFC_DEFAULT = QFC_XONXOFF
        };

        /// <summary>
        /// The data size and data block values are kept as strings and are not parsed or
        /// range-checked here.
        /// </summary>
        private bool m_bDefault;
        private int m_nInitialTimeout;
        private int m_nRetries;
        private int m_nStatusCheck;
        private bool m_bDataBlockEditControl;
        private string m_sDataSize;
        private string m_sMaxDataBlock;
        private string m_sDataBlock;
        private string m_sPortType;
        private Guid m_Guid;

        /// <summary>
        /// Filled from text by the static Parse methods below; nothing here ties these values to a
        /// particular serial API.
        /// </summary>
        private bool m_bComEditControl;
        private QBaudrate m_eBaudRate;
        private QParity m_eParity;
        private byte m_nDataBits;
        private QBits m_eStopBits;
        private QFlowControl m_eFlowControl;

        private bool m_bPromptForFilename;
        private string m_sDefaultPath;
        private string m_sFilename;
        private string m_sExtension;
        private bool m_bAutoIncrementFilename;
        private string m_sDllName;

        /// <summary>
        /// Both the address and the port are stored as text without validation.
        /// </summary>
        private string m_sIpAddress;
        private string m_sTcpIpPort;

        /// <summary>
        /// The constructor sets nothing, so every field starts at its .NET default: false, 0, null
        /// strings, Guid.Empty and zero enums. For BaudRate, zero is not a named member; for the
        /// other three enums, zero is QB_ONE, QP_NONE and QFC_NONE.
        /// </summary>
        public Port() : base("")
        {
        }
        ~Port()
        {
        }

        public bool IsDefault
        {
            get { return m_bDefault; }
            set { m_bDefault = value; }
        }

        public int InitialTimeout
        {
            get { return m_nInitialTimeout; }
            set { m_nInitialTimeout = value; }
        }

        public int Retries
        {
            get { return m_nRetries; }
            set { m_nRetries = value; }
        }

        public int StatusCheck
        {
            get { return m_nStatusCheck; }
            set { m_nStatusCheck = value; }
        }

        public bool DataBlockEditControl
        {
            get { return m_bDataBlockEditControl; }
            set { m_bDataBlockEditControl = value; }
        }

        public string DataSize
        {
            get { return m_sDataSize; }
            set { m_sDataSize = value; }
        }

        public string MaxDataBlock
        {
            get { return m_sMaxDataBlock; }
            set { m_sMaxDataBlock = value; }
        }

        public string DataBlock
        {
            get { return m_sDataBlock; }
            set { m_sDataBlock = value; }
        }

        public string PortType
        {
            get { return m_sPortType; }
            set { m_sPortType = value; }
        }

        public Guid Guid
        {
            get { return m_Guid; }
            set { m_Guid = value; }
        }

        public bool ComEditControl
        {
            get { return m_bComEditControl; }
            set { m_bComEditControl = value; }
        }

        public QBaudrate BaudRate
        {
            get { return m_eBaudRate; }
            set { m_eBaudRate = value; }
        }

        public QParity Parity
        {
            get { return m_eParity; }
            set { m_eParity = value; }
        }

        /// <summary>
        /// Any byte value is accepted; nothing here limits it to the usual 5 to 8.
        /// </summary>
        public byte DataBits
        {
            get { return m_nDataBits; }
            set { m_nDataBits = value; }
        }

        public QBits StopBits
        {
            get { return m_eStopBits; }
            set { m_eStopBits = value; }
        }

        public QFlowControl FlowControl
        {
            get { return m_eFlowControl; }
            set { m_eFlowControl = value; }
        }

        public bool PromptForFilename
        {
            get { return m_bPromptForFilename; }
            set { m_bPromptForFilename = value; }
        }

        public string DefaultPath
        {
            get { return m_sDefaultPath; }
            set { m_sDefaultPath = value; }
        }

        public string Filename
        {
            get { return m_sFilename; }
            set { m_sFilename = value; }
        }

        public string Extension
        {
            get { return m_sExtension; }
            set { m_sExtension = value; }
        }

        public bool AutoIncrementFilename
        {
            get { return m_bAutoIncrementFilename; }
            set { m_bAutoIncrementFilename = value; }
        }

        public string DllName
        {
            get { return m_sDllName; }
            set { m_sDllName = value; }
        }

        public string IpAddress
        {
            get { return m_sIpAddress; }
            set { m_sIpAddress = value; }
        }

        public string TcpIpPort
        {
            get { return m_sTcpIpPort; }
            set { m_sTcpIpPort = value; }
        }

        
        /// <summary>
        /// Only the exact decimal rates listed are recognized, with no spaces or separators.
        /// Anything else, such as "9,600" or "57600 ", returns QBR_9600 without an error. For
        /// example, "115200" gives QBR_115200, whose int value is 115200.
        /// </summary>
        public static QBaudrate ParseBaudRate(string sBaudRate)
        {
            QBaudrate eBaudRate = QBaudrate.QBR_9600;

            // Lowercasing does not change digit strings, but a null argument throws here.
            sBaudRate = sBaudRate.ToLower();
            if (sBaudRate.Equals("110"))
            {
                eBaudRate = QBaudrate.QBR_110;
            }
            else if (sBaudRate.Equals("300"))
            {
                eBaudRate = QBaudrate.QBR_300;
            }
            else if (sBaudRate.Equals("600"))
            {
                eBaudRate = QBaudrate.QBR_600;
            }
            else if (sBaudRate.Equals("1200"))
            {
                eBaudRate = QBaudrate.QBR_1200;
            }
            else if (sBaudRate.Equals("2400"))
            {
                eBaudRate = QBaudrate.QBR_2400;
            }
            else if (sBaudRate.Equals("4800"))
            {
                eBaudRate = QBaudrate.QBR_4800;
            }
            else if (sBaudRate.Equals("9600"))
            {
                eBaudRate = QBaudrate.QBR_9600;
            }
            else if (sBaudRate.Equals("14400"))
            {
                eBaudRate = QBaudrate.QBR_14400;
            }
            else if (sBaudRate.Equals("19200"))
            {
                eBaudRate = QBaudrate.QBR_19200;
            }
            else if (sBaudRate.Equals("38400"))
            {
                eBaudRate = QBaudrate.QBR_38400;
            }
            else if (sBaudRate.Equals("56000"))
            {
                eBaudRate = QBaudrate.QBR_56000;
            }
            else if (sBaudRate.Equals("57600"))
            {
                eBaudRate = QBaudrate.QBR_57600;
            }
            else if (sBaudRate.Equals("115200"))
            {
                eBaudRate = QBaudrate.QBR_115200;
            }
            else if (sBaudRate.Equals("128000"))
            {
                eBaudRate = QBaudrate.QBR_128000;
            }
            else if (sBaudRate.Equals("256000"))
            {
                eBaudRate = QBaudrate.QBR_256000;
            }

            return eBaudRate;
        }

        /// <summary>
        /// For example, "Even" lowercases to "even" and gives QP_EVEN. Unknown text such as "n"
        /// falls back to QP_NONE with no error.
        /// </summary>
        public static QParity ParseParity(string sParity)
        {
            QParity eParity = QParity.QP_NONE;

            sParity = sParity.ToLower();
            if (sParity.Equals("none"))
            {
                eParity = QParity.QP_NONE;
            }
            else if (sParity.Equals("odd"))
            {
                eParity = QParity.QP_ODD;
            }
            else if (sParity.Equals("even"))
            {
                eParity = QParity.QP_EVEN;
            }
            else if (sParity.Equals("mark"))
            {
                eParity = QParity.QP_MARK;
            }
            else if (sParity.Equals("space"))
            {
                eParity = QParity.QP_SPACE;
            }

            return eParity;
        }

        /// <summary>
        /// Only "1" and "2" are recognized; "1.5" or "two" fall back to QB_ONE.
        /// </summary>
        public static QBits ParseStopBits(string sStopBits)
        {
            QBits eStopBits = QBits.QB_ONE;

            sStopBits = sStopBits.ToLower();
            if (sStopBits.Equals("1"))
            {
                eStopBits = QBits.QB_ONE;
            }
            else if (sStopBits.Equals("2"))
            {
                eStopBits = QBits.QB_TWO;
            }

            return eStopBits;
        }

        /// <summary>
        /// Unknown text gives XON/XOFF rather than none, so "rts" returns QFC_XONXOFF. Hardware,
        /// CTS and DSR are three separate choices.
        /// </summary>
        public static QFlowControl ParseFlowControl(string sFlowControl)
        {
            QFlowControl eFlowControl = QFlowControl.QFC_XONXOFF;

            sFlowControl = sFlowControl.ToLower();
            if (sFlowControl.Equals("none"))
            {
                eFlowControl = QFlowControl.QFC_NONE;
            }
            else if (sFlowControl.Equals("xonxoff"))
            {
                eFlowControl = QFlowControl.QFC_XONXOFF;
            }
            else if (sFlowControl.Equals("hardware"))
            {
                eFlowControl = QFlowControl.QFC_HARDWARE;
            }
            else if (sFlowControl.Equals("cts"))
            {
                eFlowControl = QFlowControl.QFC_CTS;
            }
            else if (sFlowControl.Equals("dsr"))
            {
                eFlowControl = QFlowControl.QFC_DSR;
            }

            return eFlowControl;
        }
    };

    public class PortMap : Dictionary<string, Port>
    {
        /// <summary>
        /// Returns the first port with IsDefault set, or null when none is flagged. If several are
        /// flagged, which one comes back depends on Dictionary enumeration order, which is not
        /// guaranteed to follow insertion order.
        /// </summary>
        public Port DefaultPort
        {
            get
            {
                foreach (string k in Keys)
                {
                    Port p = this[k];
                    if (p.IsDefault)
                    {
                        return p;
                    }
                }

                return null;
            }
        }
    };
}
