/*
 * Carries the outcome of a business call: a success flag that starts false, a list of error
 * messages and a keyed set of success messages. Validation steps call AddErrorMessage and leave
 * Succes for the caller to set, and ErrorToJson turns the collected errors into a JSON array of
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// 函数返回类
    /// </summary>
    [Serializable]
    public class MethodReturns 
    {
        private bool succes;
        private int errCount;
        private List<string> errorMessages;
        private Dictionary<string,string> successMessages;

        /// <summary>
        /// 错误消息
        /// </summary>
        public List<string> ErrorMessages
        {
            get { return errorMessages; }
            set { errorMessages = value; }
        }

        /// <summary>
        /// 其他成功消息，如成功提交单据的id
        /// </summary>
        public Dictionary<string, string> SuccessMessages
        {
            get { return successMessages; }
            set { successMessages = value; }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public MethodReturns()
        {
            this.succes =false;
            errorMessages = new List<string>();
            // Both collections are created here, so a new instance starts with no messages and
            // Succes false.
            successMessages =new Dictionary<string, string>();
        }

        /// <summary>
        /// 成功标志
        /// </summary>
        public bool Succes
        {
            get { return succes; }
            set { succes = value; }
        }

        /// <summary>
        /// 错误计数
        /// </summary>
        public int ErrCount
        {
            // The getter reports the number of messages currently in the list.
            get { return errorMessages.Count; }
            set { errCount = value; }
        }

        /// <summary>
        /// 添加错误信息
        /// </summary>
        /// <param name="errMsg"></param>
        public void AddErrorMessage(string errMsg)
        {
            errorMessages.Add(errMsg);
        }

        /// <summary>
        /// 添加成功信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="succesMsg"></param>
        public void AddSuccessMesssage(string key,string succesMsg)
        {
            // The first value stored for a key is kept, and adding the same key again is ignored
            // rather than throwing.
            if (!successMessages.ContainsKey(key))
            {
                successMessages.Add(key, succesMsg);
            }
        }

        /// <summary>
        /// 获取成功信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetSuccessMessage(string key)
        {
            string value=string.Empty;
            // A missing key, an empty dictionary or a null dictionary gives an empty string.
            if (successMessages != null && successMessages.Count>0 && successMessages.ContainsKey(key))
            {
                value = successMessages[key];
            }
            return value;
        }

        /// <summary>
        /// 返回错误消息json字符串
        /// </summary>
        /// <returns></returns>
        public string ErrorToJson()
        {
            StringBuilder jsonarray = new StringBuilder();

            jsonarray.Append("[");
            // Messages are written between quotes with JSON escaping applied. For example, two messages
            // "a" and "b" give ["a","b"], and no messages give [].
            for (int index = 0; index < errorMessages.Count; ++index)
            {               
                jsonarray.Append("\"");
                jsonarray.Append(EscapeJson(errorMessages[index]));
                jsonarray.Append("\",");
            }
            // Drops the comma after the last message; with no messages the last character is [ and
            // nothing is removed.
            if(jsonarray.ToString().Substring(jsonarray.Length - 1) == ",")
            {
                jsonarray.Remove(jsonarray.Length - 1, 1);
            }
            jsonarray.Append("]");
            return jsonarray.ToString();
        }

        private static string EscapeJson(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': escaped.Append("\\\""); break;
                    case '\\': escaped.Append("\\\\"); break;
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\t': escaped.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            escaped.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            escaped.Append(c);
                        }
                        break;
                }
            }
            return escaped.ToString();
        }
    }
}
