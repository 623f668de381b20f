// Stand-in for the application server, which can't be had here: reads the .NET Message Framing of a
// net.tcp duplex session itself (no WCF server package is served) and answers each IKEd3relaWCF
// request with one service object per connection, with the WCF client package's binary encoder.
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;
using KEd3relaBD.ServiceReference;

namespace KEd3relaBD.Stubs
{
    public class AppServer
    {
        public const string ServiceName = "KEd3rela";
        const string Ns = "http://kactus";
        const string EndpointNotFound = "http://schemas.microsoft.com/ws/2006/05/framing/faults/EndpointNotFound";
        const string FaultAction = "http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher/fault";

        readonly TextWriter log;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;

        /// <summary>The port it listens on; after Start on port 0, the free port it was given.</summary>
        public int Port { get; private set; }

        public AppServer(int port, TextWriter log)
        {
            Port = port;
            this.log = log;
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var accepting = listener;
            new Thread(() => Accept(accepting)) { IsBackground = true }.Start();
        }

        /// <summary>Stops listening and aborts the open connections, as the real server does with an idle session.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Client.Close(0));
                clients.Clear();
            }
        }

        void Accept(TcpListener accepting)
        {
            try
            {
                while (true)
                {
                    var client = accepting.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            var buffers = BufferManager.CreateBufferManager(1 << 20, 1 << 16);
            var service = new KEd3relaService();
            try
            {
                while (true)
                {
                    switch (stream.ReadByte())
                    {
                        case 0x00: stream.ReadByte(); stream.ReadByte(); break; // Version
                        case 0x01: case 0x03: stream.ReadByte(); break; // Mode, Known Encoding
                        case 0x02: // Via
                            if (new Uri(Encoding.UTF8.GetString(ReadSized(stream, buffers))).AbsolutePath != "/" + ServiceName)
                            {
                                WriteRecord(stream, 0x08, new ArraySegment<byte>(Encoding.UTF8.GetBytes(EndpointNotFound)));
                                return;
                            }
                            break;
                        case 0x0C: stream.WriteByte(0x0B); break; // Preamble End, Preamble Ack
                        case 0x06: // Sized Envelope
                            var bytes = ReadSized(stream, buffers);
                            var reply = Dispatch(encoder.ReadMessage(bytes, buffers), service);
                            var written = encoder.WriteMessage(reply, int.MaxValue, buffers);
                            WriteRecord(stream, 0x06, written);
                            buffers.ReturnBuffer(written.Array);
                            break;
                        case 0x07: stream.WriteByte(0x07); return; // End
                        default: return;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (clients) clients.Remove(client);
            }
        }

        static ArraySegment<byte> ReadSized(Stream stream, BufferManager buffers)
        {
            int size = 0;
            for (int shift = 0, b = 0x80; (b & 0x80) != 0; shift += 7)
            {
                b = stream.ReadByte();
                if (b < 0) throw new IOException("connection closed");
                size |= (b & 0x7F) << shift;
            }
            var buffer = buffers.TakeBuffer(size);
            stream.ReadExactly(buffer, 0, size);
            return new ArraySegment<byte>(buffer, 0, size);
        }

        static void WriteRecord(Stream stream, byte type, ArraySegment<byte> bytes)
        {
            stream.WriteByte(type);
            uint size = (uint)bytes.Count;
            for (; size >= 0x80; size >>= 7) stream.WriteByte((byte)(size | 0x80));
            stream.WriteByte((byte)size);
            stream.Write(bytes);
        }

        Message Dispatch(Message request, KEd3relaService service)
        {
            var method = typeof(IKEd3relaWCF).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == request.Headers.Action);
            var parameters = method.GetParameters();
            var args = new object[parameters.Length];
            using (var reader = request.GetReaderAtBodyContents())
            {
                reader.ReadStartElement(method.Name, Ns);
                foreach (var p in parameters.Where(p => !p.IsOut && reader.IsStartElement(p.Name, Ns)))
                    args[p.Position] = Serializer(p.ParameterType, p.Name).ReadObject(reader);
            }
            log.WriteLine(args.Length == 0 ? method.Name : method.Name + " " + Text(args[0]));
            Message reply;
            try
            {
                var result = method.Invoke(service, args);
                reply = Message.CreateMessage(request.Version, method.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new ReplyBody(method, result, args));
            }
            catch (TargetInvocationException e)
            {
                reply = Message.CreateMessage(request.Version, FaultCode.CreateSenderFaultCode(null), e.InnerException.Message, FaultAction);
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            request.Close();
            return reply;
        }

        static string Text(object value) => value is object[] array ? string.Join(",", array) : Convert.ToString(value);

        static DataContractSerializer Serializer(Type type, string name) =>
            new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, new[] { typeof(object[]) });

        class ReplyBody : BodyWriter
        {
            readonly MethodInfo method;
            readonly object result;
            readonly object[] args;

            public ReplyBody(MethodInfo method, object result, object[] args) : base(true)
            {
                this.method = method;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(method.Name + "Response", Ns);
                if (method.ReturnType != typeof(void))
                    Serializer(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
                foreach (var p in method.GetParameters().Where(p => p.ParameterType.IsByRef))
                    Serializer(p.ParameterType, p.Name).WriteObject(writer, args[p.Position]);
                writer.WriteEndElement();
            }
        }
    }
}
