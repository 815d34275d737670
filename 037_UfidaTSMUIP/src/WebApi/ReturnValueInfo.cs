/*
 * Plain property bags shaping a result: an integer code, a message with its own integer type and
 * text, and an untyped object payload.
 */
using System;

namespace Ufida.T.SM.UIP.WebApi
{
    public class ReturnValueInfo
    {
        public int Code { get; set; }
        public ReturnMessage Msg { get; set; }
        public object Data { get; set; }
    }
    public class ReturnMessage
    {
        public int Type { get; set; }
        public string Text { get; set; }
    }
}
