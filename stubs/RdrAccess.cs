// Stand-in for the vendor's reader-access library (RecogSys.RdrAccess) and for RsiDotNetDLL, which
// no registry serves. It holds only the members that src/Program.cs calls. It talks to a reader
// over TCP port 3001 in a plain text format of this project's own: the request is
// "<address> STATUS" or "<address> INFO", one line each; the reply is "OK" to STATUS, the nine
// values of the program's CSV row to INFO, and "ERROR" to anything else.
using System;
using System.IO;
using System.Net.Sockets;

namespace RecogSys.RdrAccess
{
    public class CRsiComWinsock : IDisposable
    {
        private TcpClient client;
        private StreamReader input;
        private StreamWriter output;

        // Returns 1 when the connection is open, 0 when it cannot be opened.
        public int Connect(string address)
        {
            try
            {
                client = new TcpClient(address, 3001);
                NetworkStream stream = client.GetStream();
                input = new StreamReader(stream);
                output = new StreamWriter(stream);
                output.NewLine = "\n";
                output.AutoFlush = true;
                return 1;
            }
            catch (SocketException)
            {
                Disconnect();
                return 0;
            }
        }

        // Sends one request line and returns the reply line, or null when there is no connection
        // or it breaks.
        internal string Send(string request)
        {
            if (client == null)
            {
                return null;
            }
            try
            {
                output.WriteLine(request);
                return input.ReadLine();
            }
            catch (IOException)
            {
                return null;
            }
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    public class CRsiNetwork
    {
        internal CRsiComWinsock com;

        public void Attach(CRsiHandReader reader)
        {
            reader.network = this;
        }

        public void SetCom(CRsiComWinsock connection)
        {
            com = connection;
        }

        public void Detach(CRsiHandReader reader)
        {
            if (reader.network == this)
            {
                reader.network = null;
            }
        }
    }

    public class CRsiHandReader
    {
        internal CRsiNetwork network;
        private int address;

        public void SetAddress(int address)
        {
            this.address = address;
        }

        private string Send(string command)
        {
            if (network == null || network.com == null)
            {
                return null;
            }
            return network.com.Send(address + " " + command);
        }

        public int CmdGetStatus(RSI_STATUS status)
        {
            return Send("STATUS") == "OK" ? 1 : 0;
        }

        // Fills info from the reply and returns 1; returns 0 and leaves info as it was when the
        // reply is missing, an error or not nine values with whole-number counts.
        public int CmdGetReaderInfo(RSI_READER_INFO info)
        {
            string reply = Send("INFO");
            if (reply == null)
            {
                return 0;
            }
            string[] values = reply.Split(',');
            int usersEnrolled, userCap, dlogsPresent, dlogCap;
            if (values.Length != 9
                || !int.TryParse(values[5], out usersEnrolled)
                || !int.TryParse(values[6], out userCap)
                || !int.TryParse(values[7], out dlogsPresent)
                || !int.TryParse(values[8], out dlogCap))
            {
                return 0;
            }
            info.model = values[0];
            info.sn = values[1];
            info.pConfig = new RSI_CONFIG(values[2]);
            info.memory = values[3];
            info.adaptorType = values[4];
            info.usersEnrolled = usersEnrolled;
            info.userCap = userCap;
            info.dlogsPresent = dlogsPresent;
            info.dlogCap = dlogCap;
            return 1;
        }
    }

    public class RSI_STATUS
    {
    }

    public class RSI_DATALOG
    {
    }

    // The reader's EEPROM settings; Get() gives their version text.
    public class RSI_CONFIG
    {
        private string version;

        public RSI_CONFIG(string version)
        {
            this.version = version;
        }

        public string Get()
        {
            return version;
        }
    }

    public class RSI_READER_INFO
    {
        public string model = "";
        public string sn = "";
        public RSI_CONFIG pConfig = new RSI_CONFIG("");
        public string memory = "";
        public string adaptorType = "";
        public int usersEnrolled;
        public int userCap;
        public int dlogsPresent;
        public int dlogCap;
    }
}

namespace RsiDotNetDLL
{
    public class Class1
    {
    }
}
