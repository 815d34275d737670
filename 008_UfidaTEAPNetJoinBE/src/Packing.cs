/*
 * Builds and reads binary frames for a channel. The constructor fixes a message head taken from
 * RestProtocol or WebProtocol by channel type, PackBusinessData prepends that head and an id to a
 * payload, and GetMessageId and GetRequestLen pull fields out of received bytes at fixed offsets.
 */
using System;
using System.Text;
using System.Net.Sockets;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.EAP.VCache;

namespace Ufida.T.EAP.NetJoin.BE
{
    /// <summary>
    /// 数据包打包解包
    /// </summary>
    public class Packing
    {
        private ChannelType channelType = ChannelType.REST;

        private string packageHead = string.Empty;
        public Packing(ChannelType type)
        {
            channelType = type;
            // Any type other than REST uses the WebProtocol head.
            packageHead = type == ChannelType.REST ? ((Protocol)new RestProtocol()).MessageHead : ((Protocol)new WebProtocol()).MessageHead;
        }
        /// <summary>
        /// 打包，消息体
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] PackBusinessData(byte[] data, byte[] uuid)
        {
            string head = this.packageHead;
            // Layout: head at 0, id at 4, body at 40, so the offsets assume a 4-byte head and a
            // 36-byte id; with those and a 100-byte body the result is 140 bytes. Only the first 4
            // UTF-8 bytes of the head are copied.
            byte[] new_data = new byte[head.Length + uuid.Length + data.Length];

            Buffer.BlockCopy(Encoding.UTF8.GetBytes(head), 0, new_data, 0, 4); //将消息头复制到新的data
            Buffer.BlockCopy(uuid, 0, new_data, 4, uuid.Length);//将消息uuid复制到新的data
            Buffer.BlockCopy(data, 0, new_data, 40, data.Length);//将消息体复制到新的data
            return new_data;            
        }

        /// <summary>
        /// 获取MessageId
        /// </summary>
        /// <param name="oriData"></param>
        /// <returns></returns>
        public byte[] GetMessageId(byte[] oriData)
        {
            // Reads 36 bytes starting at offset 8 of the received frame; shorter input throws.
            byte[] ret = new byte[36];
            Buffer.BlockCopy(oriData, 8, ret, 0, 36);
            return ret;
        }

        /// <summary>
        /// 解包
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int GetRequestLen(byte[] data)
        {
            byte[] request = new byte[4];
            Buffer.BlockCopy(data, 0, request, 0, 4);
            // The length arrives high byte first; reversing it and then calling BitConverter on a
            // little-endian host turns bytes 00 00 01 2C into 300.
            request = Reverse(request);
            return BitConverter.ToInt32(request, 0);
        }

        /// <summary>
        /// Returns a new array in reverse order and leaves the input unchanged.
        /// </summary>
        private byte[] Reverse(byte[] lenData)
        {
            int j = 0;
            byte[] ret = new byte[lenData.Length];
            for (int i = lenData.Length - 1; i >= 0; i--)
            {
                ret[j] = lenData[i];
                j++;
            }
            return ret;
        }
    }
}
