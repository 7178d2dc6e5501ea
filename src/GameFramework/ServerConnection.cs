/*
 * Maintains one TCP connection to a game server and turns its byte stream into messages delivered
 * through public delegate fields. Connect resolves the host on the caller's thread, then
 * HandleConnectThread opens the socket on a worker thread and starts a reader thread that runs for
 * the life of the connection. In framed mode each sent body gets a 2-byte length and a 4-byte type
 * in front, and incoming bytes build up in m_messageBuffer until whole frames can be split off. In
 * raw mode each read is passed on as it came. Every callback runs on whichever worker or caller
 * thread raised it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Text;
using System.Runtime;

namespace GameFramework
{
	public class ServerConnection {
	
		private const int READ_BUFFER_SIZE = 65535;
		/// <summary>
		/// Filled by each Read on the reader thread and reused for the next one, so its bytes are
		/// copied out before the loop reads again.
		/// </summary>
		private byte[] m_byteBuffer = new byte[READ_BUFFER_SIZE];
		/// <summary>
		/// Holds received bytes that do not yet form a whole frame; it carries over between reads.
		/// </summary>
		private byte[] m_messageBuffer = new byte[0];
		/// <summary>
		/// Serializes Disconnect, which the reader thread and failed writes can both call.
		/// </summary>
		private object m_disconnectionLocker = new object();
		
		public IPAddress ipAddress { get; private set; }
		public int port {   get; private set;}
	
		private bool m_bConnected = false;
		private bool m_bConnecting = false;

		private Thread m_thrConnect;
		private Thread m_thrSocketReader;

		private bool m_bEncodeHeader = true;

		public ServerConnection() { }

		public delegate void OnConnectionDelegate();
		public OnConnectionDelegate OnConnection;

		public delegate void OnConnectionErrorDelegate(string message);
		public OnConnectionErrorDelegate OnConnectionError;

		public delegate void OnConnectionLostDelegate(string message);
		public OnConnectionLostDelegate OnConnectionLost;

		public delegate void OnIOErrorDelegate(string messaage);
		public OnIOErrorDelegate OnIOError;

		public delegate void OnDebugDelegate(string messaage);
		public OnDebugDelegate OnDebugMessage;

		public delegate void OnRecieveDataDelegate(byte[] dataBuf);
		public OnRecieveDataDelegate OnReceiveServerData;

		TcpClient m_socketConnection;

		NetworkStream m_networkStream = null;

		/// <summary>
		/// Milliseconds the reader threads sleep before each Read; zero or less means no sleep.
		/// </summary>
		private int m_socketPollSleep = 0;



		public void SetSocketPollDelay(int delay)
		{
			m_socketPollSleep = delay;
		}

		/// <summary>
		/// Values written to and checked in the 4-byte type field of a frame: 11 is accepted on
		/// receipt and 12 is stamped on every framed send.
		/// </summary>
		private enum PKType {
			S_TO_C=11 ,
			C_TO_S=12
		}

		public IPAddress GetIPAddressByHostName(string hostName) {
			IPAddress hostadd3;
			// An address given as such is used as it is, with no name lookup.
			if (IPAddress.TryParse(hostName, out hostadd3)) {
				return hostadd3;
			}
			IPAddress.TryParse("127.0.0.1", out hostadd3);

			//傳入hostName 可能是網址 或 IP 
			IPHostEntry IPHost = Dns.GetHostEntry(hostName);
			if (IPHost.AddressList.Length == 0) {
				throw new ArgumentException(hostName + " Hostname did not resolve to address");
			}

			foreach (IPAddress address in IPHost.AddressList)
			{
				if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) 
				{   //找出IPV6
					if (hostadd3.ToString () == "127.0.0.1") {
						hostadd3 = address;
					}
					Debug.Log (hostName + " GetHostEntry IPv6 Local IP: " + address.ToString ());
				}
			}

			// This loop changes nothing once an IPv6 address was taken, because hostadd3 no longer
			// holds the marker.
			foreach (IPAddress address in IPHost.AddressList)
			{

				if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) 
				{
					if (hostadd3.ToString () == "127.0.0.1") {
						hostadd3 = address;
					}
					ZalleNo.Log(MsgLv.ENUM_NetWork, hostName +" GetHostEntry IPv4 Local IP: " + address.ToString ());
				}
			}
			return hostadd3;
		}

 
		/// <summary>
		/// The resolver above prefers IPv6, so an IPv6 result here shows the lookup returned an
		/// IPv6 address; one of two messages is logged either way.
		/// </summary>
		public void HostAddressIPTest() {
			String DNSHost = "www.google.com";
			IPAddress HostIP = GetIPAddressByHostName (DNSHost);
			if (HostIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) 
			{
				Debug.Log ("此裝置跟網路環境 皆支援 IPv6");
			} else {
				ZalleNo.Log(MsgLv.ENUM_NetWork, "此裝置或網路環境 不支援 IPv6");
			}
		}
//--------------------------
		public void Connect(string hostName, int port, bool bEncodeHeader) {

			if (Debug.isDebugBuild) {
				ZalleNo.Log(MsgLv.ENUM_NetWork, "連線 Server[" + hostName + ":" + port + "]");
			}

			DebugMessage("Trying to connect");
			
			// A second Connect while a connection is being opened or is open is only logged and
			// ignored.
			if (!m_bConnected && !m_bConnecting) {
				try {
					DebugMessage("*** CONNECTING ***");
					m_bConnecting = true;


					// The host lookup runs on the caller's thread. Any exception from it clears
					// the connecting flag and is reported through OnConnectionError.
					IPAddress FinalIPAddress = GetIPAddressByHostName (hostName);
					ZalleNo.Log(MsgLv.ENUM_NetWork, "FinalIPAddress IP: " + FinalIPAddress.ToString ());
					ipAddress = FinalIPAddress;


					this.port = port;

					m_bEncodeHeader = bEncodeHeader;
					//谷歌翻譯 創建執行緒 HandleConnectThread   Start方法告知執行緒可以執行
					m_thrConnect = new Thread (new ThreadStart (HandleConnectThread));
					m_thrConnect.Start();
				} catch (Exception e) {
					m_bConnecting = false;
					FireSocketConnectionErrorEvent(e.Message);
				}
			}
			else {
				DebugMessage("*** ALREADY CONNECTED ***");
			}
		}
		
		public void Disconnect() {
			lock (m_disconnectionLocker) {
				// Shutdown runs only while connected, but OnConnectionLost fires on every call,
				// including repeated ones.
				if (m_bConnected) {
                    try
                    {
						m_socketConnection.Client.Shutdown(SocketShutdown.Both);
                    } catch (Exception e) {
						FireIOErrorEvent(e.Message);
					}
					
					m_bConnected = false;
				}
				FireSocketDisconnectionEvent("");
			}
		}
		
		public bool IsConnected() {
			return m_bConnected;
		}

		/// <summary>
		/// Output buffer for PacketCodec, shared by every framed Send.
		/// </summary>
		private byte[] EnTempBuf = new byte[READ_BUFFER_SIZE];
		
		public void Send(byte[] bodyBuffer) {
			
			if (m_bEncodeHeader) {
				
				if (bodyBuffer.Length > 30 * 1024) {
					Debug.LogWarning("封包長度大於30720");
				}
				
				// The body is first encoded by PacketCodec into EnTempBuf, and the writeCount
				// bytes it returns are then framed by WriteToSocket.
				int writeCount = PacketCodec._Encode_ToServer(bodyBuffer.Length, bodyBuffer, EnTempBuf);
				WriteToSocket(EnTempBuf, writeCount);
				
			} else {
				
				WriteToSocket_no_header(bodyBuffer, bodyBuffer.Length);
			}
		}

		
		private void ReceivedData(byte[] bodyData, int DataLen) {
			FireReceiveServerDataEvent(bodyData);
		}
		/// <summary>
		/// Builds a new array on each call: old pending bytes first, then the first count bytes of
		/// buf, so frame order follows arrival order.
		/// </summary>
		private void AddToMessageBuffer(byte[] buf, int count) {
			
			byte[] tempBuffer = new byte[m_messageBuffer.Length + count];

			System.Buffer.BlockCopy(m_messageBuffer, 0, tempBuffer, 0, m_messageBuffer.Length);
			System.Buffer.BlockCopy(buf, 0, tempBuffer, m_messageBuffer.Length, count);

			m_messageBuffer = tempBuffer;
		}
		
		private void ClearMessageBuffer() {
			m_messageBuffer = new byte[]{};
		}

		private void WriteToSocket(byte[] bodyBuffer, int BufferLength)
		{

			if (!m_bConnected) {
				DebugMessage("WriteToSocket: Not Connected.");
				return;
			}
			
			try {
				StreamWriter myWritter = new StreamWriter(m_networkStream);
				
				{
					// Frame layout: 2 length bytes, 4 type bytes, then the body. For a 10-byte
					// body the length field holds 14 (body plus type) and 16 bytes are written.
					// BitConverter uses the machine's byte order, and only the low 16 bits of
					// BufferLength + 4 fit in the length field.
					byte[] data = new byte[2 + 4 + BufferLength];
				
					byte[] HeadLen = BitConverter.GetBytes (((Int16)(BufferLength + 4)));
					byte[] PkTypeLen = BitConverter.GetBytes ( ((int)PKType.C_TO_S));
					
					System.Buffer.BlockCopy(HeadLen, 0, data, 0, HEAD_BYTE_SIZE);
					System.Buffer.BlockCopy(PkTypeLen, 0, data, HEAD_BYTE_SIZE,  PK_TYPE_BUFFER_SIZE );
					
					System.Buffer.BlockCopy(bodyBuffer, 0, data, HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE, BufferLength);
					
					m_networkStream.Write(data, 0, data.Length);

				}
				
				// Any write failure is reported through OnIOError and then closes the connection
				// through Disconnect.
				myWritter.Flush();
                
			} catch (NullReferenceException ne) {
				FireIOErrorEvent(ne.Message);
				this.Disconnect();
				
			} catch (SocketException se) {
				FireIOErrorEvent(se.Message);
				this.Disconnect();
				
			} catch (IOException ioe) {
				FireIOErrorEvent(ioe.Message);
				this.Disconnect();
				
			} catch (ObjectDisposedException isde) {
				FireIOErrorEvent(isde.Message);
				this.Disconnect();
			}
		}

		private void WriteToSocket_no_header(byte[] bodyBuffer, int BufferLength)
		{

			if (!m_bConnected) {
				DebugMessage("WriteToSocket: Not Connected.");
				return;
			}
			
			try {
				StreamWriter myWritter = new StreamWriter(m_networkStream);

				// The body goes out with no frame bytes; how the server finds message borders is
				// left to the body itself.
				byte[] data = new byte[BufferLength];
				System.Buffer.BlockCopy(bodyBuffer, 0, data, 0, BufferLength);
					
				m_networkStream.Write(data, 0, data.Length);
				myWritter.Flush();
                
			} catch (NullReferenceException ne) {
				FireIOErrorEvent(ne.Message);
				
			} catch (SocketException se) {
				FireIOErrorEvent(se.Message);
				
			}

		}

		
		
		const int HEAD_BYTE_SIZE = 2;
		const int PK_TYPE_BUFFER_SIZE = 4;
		
		/// <summary>
		/// Splits m_messageBuffer into whole frame bodies and keeps any incomplete tail for the
		/// next read. Example: 20 bytes holding one frame with length field 14 and type 11,
		/// followed by 4 stray bytes, give PkLength 10 and one 10-byte body. headOffset moves to
		/// 16; 16 + 6 &gt; 20 stops the loop, and the 4 bytes become the new buffer.
		/// </summary>
		private ArrayList SplitBufferMessages() {
			
			ArrayList output = new ArrayList();
			
			int bufferOffset = 0;
			int headOffset = 0;
			
			bool leftDataInBufferWithMinMsgSize = true;
			int bufferLength = m_messageBuffer.Length;
			
			// Each pass consumes at least 6 bytes while bufferOffset rises by one, so for a
			// non-empty buffer the loop ends through one of the breaks; bufferOffset only caps the
			// number of passes.
			for (; bufferOffset < bufferLength; ++bufferOffset) {
				
				if (headOffset + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE > bufferLength) {
					leftDataInBufferWithMinMsgSize = false;
					break;
				}

				// The 2 length bytes go into a zeroed 4-byte array, so ToInt32 reads them as an
				// unsigned 16-bit value.
				byte[] bytePkLen = new byte[4];
				byte[] bytePkTypeLen = new byte[PK_TYPE_BUFFER_SIZE];
				
				System.Buffer.BlockCopy(m_messageBuffer, headOffset, bytePkLen, 0, HEAD_BYTE_SIZE);
				System.Buffer.BlockCopy(m_messageBuffer, headOffset + HEAD_BYTE_SIZE, bytePkTypeLen, 0, PK_TYPE_BUFFER_SIZE);

				int PkLength = BitConverter.ToInt32 (bytePkLen, 0)  - PK_TYPE_BUFFER_SIZE;
				int PktypeVale = BitConverter.ToInt32 (bytePkTypeLen, 0);

				// A length field below 4 cannot cover the type bytes; the buffered data is dropped
				// and the exception ends the reader loop, which then disconnects.
				if (PkLength < 0) {
					ClearMessageBuffer();
					throw new IOException("Invalid packet length: " + (PkLength + PK_TYPE_BUFFER_SIZE));
				}

				if (headOffset + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE + PkLength > bufferLength) {
					leftDataInBufferWithMinMsgSize = false;
					break;
				}

				byte[] bodyBuffer = new byte[PkLength];
					
				// A frame of any other type is dropped and reported, but headOffset still moves
				// past it so the following frames stay aligned.
				if (PktypeVale == (int)PKType.S_TO_C) {
						
					System.Buffer.BlockCopy(m_messageBuffer, headOffset + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE, bodyBuffer, 0, PkLength);
						
					output.Add(bodyBuffer);
						
				} else {
					OnIOError("PKType Error! type == " + PktypeVale);
				}
				
				headOffset = headOffset + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE + PkLength;
					
			}

            
			if (!leftDataInBufferWithMinMsgSize) {
				
				int leftByteSize = bufferLength - headOffset;
				byte[] leftBuffer = new byte[leftByteSize];
				
				System.Buffer.BlockCopy(m_messageBuffer, headOffset, leftBuffer, 0, leftByteSize);
				m_messageBuffer = leftBuffer;
				
			} else {
				
				// Reached only when the buffer was empty to begin with.
				ClearMessageBuffer();
				
			}

            
			return output;
			
		}
		
		#region thread loop handlers
		
		private void HandleConnectThread() {
			
			try {
				
				// The client is created for the same address family as the resolved address; a
				// TcpClient can only connect to an address of its own family.
				if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) 
				{
					m_socketConnection = new TcpClient (System.Net.Sockets.AddressFamily.InterNetwork);
				} else {
					m_socketConnection = new TcpClient (System.Net.Sockets.AddressFamily.InterNetworkV6);
				}

				m_socketConnection.Connect(ipAddress, port);
				// Set before the stream exists, so a Send made in this short gap fails inside
				// WriteToSocket's try and ends in Disconnect.
				m_bConnected = true;

				m_networkStream = m_socketConnection.GetStream();

				// The header mode chosen at Connect decides how received bytes are cut up for the
				// whole connection.
				if (m_bEncodeHeader) {
					
					m_thrSocketReader = new Thread(new ThreadStart(HandleReceiveSocketDataThread));
					
				} else {
					
					m_thrSocketReader = new Thread(new ThreadStart(HandleReceiveSocketDataThread_no_header));
				}
				
				m_thrSocketReader.Start();
				
				m_bConnecting = false;
				// OnConnection runs on this connect thread, after the reader thread has already
				// started.
				FireSocketConnectionEvent(this, new EventArgs());
				
			} catch (SocketException se) {
				m_bConnecting = false;
				FireSocketConnectionErrorEvent(se.Message);
				
			} catch (Exception e) {
				m_bConnecting = false;
				FireSocketConnectionErrorEvent(e.Message);
			}

			m_bConnecting = false;
			
		}
		
		private void HandleReceiveSocketDataThread() {
		
			int receivedLength = 0;
			
			try {
				
				while (true) {
					
					if (m_socketPollSleep > 0) {
						Thread.Sleep(m_socketPollSleep);
					}
					
					// Read blocks until data arrives; a result of 0 means the server closed the
					// connection.
					receivedLength = m_networkStream.Read(m_byteBuffer, 0, READ_BUFFER_SIZE);
					
					if (receivedLength < 1) {
						DebugMessage("Disconnect due to lost socket connection");
						Disconnect();
						return;
					}
					
					AddToMessageBuffer(m_byteBuffer, receivedLength);

					// Every whole frame received so far is delivered in arrival order, and any
					// partial frame waits for the next read.
					ArrayList messageContentArray = SplitBufferMessages();

					if (messageContentArray.Count != 0) {

						for (int i = 0; i < messageContentArray.Count; i++) {

							byte[] EventByte = (byte[]) messageContentArray[i];

							ReceivedData(EventByte, EventByte.Length);
						}

					}
				}
				
			} catch (Exception e) {
				DebugMessage("Disconnect due to: " + e.Message);
				Disconnect();
			}
		}

		private void HandleReceiveSocketDataThread_no_header() {

			int receivedLength = 0;

			try {

				while (true) {

					if (m_socketPollSleep > 0) {
						Thread.Sleep(m_socketPollSleep);
					}

					receivedLength = m_networkStream.Read(m_byteBuffer, 0, READ_BUFFER_SIZE);

					if (receivedLength < 1) {
						DebugMessage("Disconnect due to lost socket connection");
						Disconnect();
						return;
					}

					// Each read is delivered as one message, so message borders follow how TCP
					// happened to split the data.
					byte[] EventByte = new byte[receivedLength];

					System.Buffer.BlockCopy(m_byteBuffer, 0, EventByte, 0, receivedLength);

					this.ReceivedData(EventByte, EventByte.Length);

				}

			} catch (Exception e) {
				DebugMessage("Disconnect due to: " + e.Message);
				Disconnect();
			}
		}
		
		#endregion
		
		#region Events
		
		private void FireSocketDisconnectionEvent(string message) {
			if (OnConnectionLost != null) {
				OnConnectionLost(message);
			}
		}
		
		private void FireSocketConnectionErrorEvent(string message) {
			if (OnConnectionError != null) {
				OnConnectionError(message);
			}
		}
		
		private void FireSocketConnectionEvent(System.Object sender, EventArgs e) {
			if (OnConnection != null) {
				OnConnection();
			}
		}
		
		private void FireReceiveServerDataEvent(byte[] buf) {
			if (OnReceiveServerData != null) {
				OnReceiveServerData(buf);
			}
		}
		
		// ioe
		private void FireIOErrorEvent(string originalError) {
			if (OnIOError != null) {
				OnIOError(originalError);
			}
		}
		
		#endregion
		
		#region utils
		
		// debug
		internal void DebugMessage(string message) {
			Console.WriteLine(message);
			
			if (OnDebugMessage != null) {
				OnDebugMessage(message);
			}
		}
		
		#endregion

	}
}
