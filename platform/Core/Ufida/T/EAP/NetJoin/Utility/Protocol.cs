/*
 * Framing used on a channel to the relay server: fixed command strings, their framed UTF-8 byte
 * forms, and a static Frame helper that prefixes a 4-byte big-endian length. RestProtocol changes
 * only the message head, while WebProtocol keeps every default. Each byte property builds a new
 * array on every read.
 */
using System;
using System.Text;

namespace Ufida.T.EAP.NetJoin.Utility
{
    /// <summary>通道类型：JDP（按组织注册）、TPLUS（按域名注册）、REST</summary>
    public enum ChannelType { JDP, TPLUS, REST }

    /// <summary>
    /// 通道与中转服务器之间的协议。
    /// 注册：通道发 "00"+Version+json；中转服务器回 [4 字节长度][AuthactionTrue 或 AuthactionFalse]。
    /// 心跳：[4 字节长度]["PING"]，回 [4 字节长度]["PONG"]。
    /// 请求：[4 字节长度（其后字节数）]["HTTP"][36 字节消息ID][HTTP 请求报文]；
    /// 应答：[MessageHead 4 字节][36 字节消息ID][HTTP 应答报文]，发完即一条应答。
    /// </summary>
    public class Protocol
    {
        public string Version { get { return "01"; } }
        public virtual string MessageHead { get { return "TWEB"; } }
        /// <summary>
        /// Evaluates to "0001", since Version is "01".
        /// </summary>
        public string AUTHRegHead { get { return "00" + Version; } }
        public string AUTHReplyHead { get { return "AUTH"; } }
        public string AuthactionTrue { get { return "AUTH_OK"; } }
        public string AuthactionFalse { get { return "AUTH_FAIL"; } }
        public string MatchErrorCommand { get { return "MATCH_ERROR"; } }
        public string PingCommand { get { return "PING"; } }
        public string PongCommand { get { return "PONG"; } }
        /// <summary>
        /// Unlike the other byte properties, this is raw UTF-8 with no length prefix.
        /// </summary>
        public byte[] HttpHeaderByte { get { return Encoding.UTF8.GetBytes("HTTP"); } }
        public byte[] AuthactionTrueByte { get { return Frame(AuthactionTrue); } }
        public byte[] AuthactionFalseByte { get { return Frame(AuthactionFalse); } }
        public byte[] PingCommandByte { get { return Frame(PingCommand); } }
        public byte[] PongCommandByte { get { return Frame(PongCommand); } }

        /// <summary>[4 字节大端长度][内容]</summary>
        public static byte[] Frame(string text)
        {
            return Frame(Encoding.UTF8.GetBytes(text));
        }

        public static byte[] Frame(byte[] body)
        {
            // An empty body yields just four zero bytes.
            byte[] data = new byte[body.Length + 4];
            // Worked example: PING is 4 bytes, giving header bytes 0,0,0,4; a 300-byte body gives
            // 0,0,1,44, since 300 = 256 + 44.
            data[0] = (byte)(body.Length >> 24);
            data[1] = (byte)(body.Length >> 16);
            data[2] = (byte)(body.Length >> 8);
            data[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, data, 4, body.Length);
            return data;
        }
    }

    /// <summary>REST 通道（JDP）</summary>
    public class RestProtocol : Protocol
    {
        public override string MessageHead { get { return "REST"; } }
    }

    /// <summary>Web 通道（T+ 域名）</summary>
    public class WebProtocol : Protocol
    {
    }
}
