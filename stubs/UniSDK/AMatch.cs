// Stand-in for UniSDK's matchmaking: a quick match pairs two running games over TCP on 127.0.0.1 at port
// GAME_MATCH_PORT (default 7777): the first game listens, the second connects. Network I/O runs on a
// background thread; every callback runs on the main thread between frames.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniSDK
{
    public class AGameMatchMaking
    {
        public enum MatchType { EMatchTypePublic }

        private AMatch m_Match;

        // One match at a time: a new one silently closes the previous one.
        public AMatch CreateQuickMatch(AMatch.FMemberUpdate onMember, AMatch.FOnMatchCreate onCreate, int minPlayers, int maxPlayers, MatchType type)
        {
            Close();
            m_Match = new AMatch(onMember, onCreate);
            return m_Match;
        }

        internal void Close()
        {
            if (m_Match != null)
                m_Match.Close();
            m_Match = null;
        }
    }

    public class AMatch
    {
        public delegate void FMemberUpdate(AGamePlayer member, MemberState state);
        public delegate void FOnMatchCreate(bool success);
        public delegate void FHandler(byte[] data, uint length, AGamePlayer sender);
        public enum MemberState { EMemberStateEntered, EMemberStateLeft }

        private readonly FMemberUpdate m_OnMember;
        private readonly FOnMatchCreate m_OnCreate;
        private readonly Dictionary<int, FHandler> m_Handlers = new Dictionary<int, FHandler>();
        private readonly object m_Lock = new object();
        private TcpListener m_Listener;
        private Socket m_Socket;
        private Task m_Sending = Task.CompletedTask;
        private volatile AGamePlayer m_Remote;
        private volatile bool m_Closed;

        internal AMatch(FMemberUpdate onMember, FOnMatchCreate onCreate)
        {
            m_OnMember = onMember;
            m_OnCreate = onCreate;
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void RegisterHandler(int protocol, FHandler handler)
        {
            m_Handlers[protocol] = handler;
        }

        public void Send(byte[] data, uint length, AGamePlayer to, bool reliable)
        {
            byte[] copy = data.AsSpan(0, (int)length).ToArray();
            lock (m_Lock)
            {
                Socket s = m_Socket;
                if (m_Remote != null && !m_Closed)
                    m_Sending = m_Sending.ContinueWith(t => Write(s, copy));
            }
        }

        public void Quit()
        {
            if (m_Closed)
                return;
            Close();
            Engine.RunOnMainThread(() => m_OnMember(null, MemberState.EMemberStateLeft));
        }

        internal void Close()
        {
            lock (m_Lock)
            {
                m_Closed = true;
                if (m_Listener != null)
                    m_Listener.Stop();
                if (m_Socket != null)
                    m_Socket.Close();
            }
        }

        private void Run()
        {
            int port = int.Parse(GameSDK.Env("GAME_MATCH_PORT", "7777"));
            byte[] self = Encoding.UTF8.GetBytes(GameSDK.Utility().GetSelf().GetDisplayTitle());
            byte[] name = null;
            bool waiting = false;
            Socket s = null;
            while (name == null && !m_Closed)
            {
                try
                {
                    s = Track(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
                    try
                    {
                        s.Connect(IPAddress.Loopback, port);
                    }
                    catch (SocketException)
                    {
                        s.Dispose();
                        s = Track(Accept(port, ref waiting));
                    }
                    if (Write(s, self))
                        name = Read(s);
                }
                catch (Exception)
                {
                }
                if (name == null)
                {
                    s?.Dispose();
                    Thread.Sleep(100);
                }
            }
            if (name == null)
                return;
            AGamePlayer remote = new AGamePlayer(Encoding.UTF8.GetString(name), false);
            m_Remote = remote;
            Engine.RunOnMainThread(() =>
            {
                if (m_Closed)
                    return;
                Debug.Log("Match: " + remote.GetDisplayTitle() + " entered");
                m_OnCreate(true);
                m_OnMember(remote, MemberState.EMemberStateEntered);
            });
            byte[] data;
            while ((data = Read(s)) != null)
            {
                byte[] message = data;
                Engine.RunOnMainThread(() => Dispatch(message));
            }
            s.Dispose();
            Engine.RunOnMainThread(() =>
            {
                if (m_Closed)
                    return;
                Debug.Log("Match: " + remote.GetDisplayTitle() + " left");
                m_OnMember(remote, MemberState.EMemberStateLeft);
            });
        }

        private Socket Track(Socket s)
        {
            lock (m_Lock)
            {
                m_Socket = s;
                if (m_Closed)
                    s.Dispose();
            }
            return s;
        }

        private Socket Accept(int port, ref bool waiting)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                lock (m_Lock)
                {
                    m_Listener = listener;
                    if (m_Closed)
                        return null;
                    listener.Start(1);
                }
                if (!waiting)
                    Engine.RunOnMainThread(() => Debug.Log("Match: waiting for a player on port " + port));
                waiting = true;
                return listener.AcceptSocket();
            }
            finally
            {
                listener.Stop();
            }
        }

        private void Dispatch(byte[] message)
        {
            FHandler handler;
            if (m_Closed)
                return;
            if (message.Length >= 4 && m_Handlers.TryGetValue(BinaryPrimitives.ReadInt32LittleEndian(message), out handler))
                handler(message, (uint)message.Length, m_Remote);
            else
                Debug.LogWarning("Match: no handler for a message");
        }

        // A frame is a 4-byte little-endian length followed by the message bytes.
        private static bool Write(Socket s, byte[] data)
        {
            byte[] frame = new byte[data.Length + 4];
            BinaryPrimitives.WriteInt32LittleEndian(frame, data.Length);
            data.CopyTo(frame, 4);
            try
            {
                s.Send(frame);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static byte[] Read(Socket s)
        {
            try
            {
                NetworkStream stream = new NetworkStream(s);
                byte[] head = new byte[4];
                stream.ReadExactly(head);
                int length = BinaryPrimitives.ReadInt32LittleEndian(head);
                if (length < 0 || length > 1 << 24)
                    return null;
                byte[] data = new byte[length];
                stream.ReadExactly(data);
                return data;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
