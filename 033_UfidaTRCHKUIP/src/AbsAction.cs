/*
 * Runs one request through a fixed pipeline and packs the outcome into an ApiReturn. Excute builds
 * a new return, then calls BeforeValidate (only for ActionRequestParaBase input),
 * beforeActionExcute, the subclass's ExternalExcute and afterActionExcute in that order. Any
 * exception they throw is turned into a message on the return instead of escaping. Subclasses hand
 * back their result by setting ReturnData and use NeedSerializerReturnData to choose JSON or
 * ToString text for it. The return lives in an instance field that each Excute call replaces.
 */
using System;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.RCHK.DTO;
using Ufida.T.EAP.Logging;

namespace Ufida.T.RCHK.UIP
{
    /// <summary>
    /// 抽象Action基类
    /// </summary>
    /// <typeparam name="T">Action的输入类型</typeparam>
    /// <typeparam name="F">Action的返回数据类型</typeparam>
    public abstract class AbsAction<T, F>
    {
        /// <summary>
        /// Built anew at the start of each Excute; SetErrorMessage and SetErrorCode write into it,
        /// so calling them before Excute has run hits a null field.
        /// </summary>
        private ApiReturn _myReturn;
        /// <summary>
        /// Set by the subclass inside ExternalExcute through ReturnData, then read by Excute to
        /// fill Data and, when it is an ActionReturnBase, to stamp action, sessionId and fromAction
        /// on it.
        /// </summary>
        private F _returnData;
        /// <summary>
        /// False by default, so unless a subclass turns it on, Data gets the ToString text of the
        /// return data.
        /// </summary>
        private bool _needSerializerReturnData;

        static private ILog log = LogManager.GetLogger("AbsAction");


        /// <summary>
        /// 内部执行的动作
        /// </summary>
        /// <param name="paras"></param>
        protected abstract void ExternalExcute(T paras);

        /// <summary>
        /// 返回值
        /// </summary>
        protected ApiReturn MyReturn
        {
            get { return _myReturn; }
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        protected IUser CurrentUser
        {
            // Read from the ambient TPContext on every access, not held by the action.
            get { return TPContext.Current.User; }
        }

        /// <summary>
        /// 返回的数据内容
        /// </summary>
        public F ReturnData
        {
            set { _returnData = value; }
            get { return _returnData; }
        }

        /// <summary>
        /// 是否需要对返回内容进行序列化
        /// </summary>
        protected bool NeedSerializerReturnData
        {
            set { _needSerializerReturnData = value; }
            get { return _needSerializerReturnData; }
        }


        /// <summary>
        /// 设置错误
        /// </summary>
        /// <param name="errorType"></param>
        /// <param name="msg"></param>
        public void SetErrorMessage(EnumErrorType errorType, string msg)
        {
            // A new message replaces any earlier one, so the last error set wins.
            _myReturn.Msg = new ErrorMessage();
            _myReturn.Msg.Type = (int)errorType;
            _myReturn.Msg.Text = msg;
        }

        /// <summary>
        /// 设置错误编码
        /// </summary>
        /// <param name="errorType"></param>
        /// <param name="errcode"></param>
        public void SetErrorCode(EnumErrorType errorType, string errcode)
        {
            // Fills ErrorCode instead of Text, so Text stays unset on this new message.
            _myReturn.Msg = new ErrorMessage();
            _myReturn.Msg.Type = (int)errorType;
            _myReturn.Msg.ErrorCode = errcode;
        }


        /// <summary>
        /// 校验
        /// </summary>
        /// <param name="paras"></param>
        protected virtual void BeforeValidate(T paras)
        {
        }


        /// <summary>
        /// Excute catches BusinessException and turns its ErrorIcon and DetailMessage into the
        /// error message on the return.
        /// </summary>
        protected void ThrowBusinessException(ErrorIcon ei, string msg)
        {
            throw new BusinessException() { ErrorIcon = ei, DetailMessage = msg };
        }

        /// <summary>
        /// With a non-empty code, Excute reports only the code through SetErrorCode, and the detail
        /// message does not reach the return.
        /// </summary>
        protected void ThrowBusinessException(ErrorIcon ei, string code, string msg)
        {
            throw new BusinessException() { ErrorIcon = ei, ErrorCode = code, DetailMessage = msg };
        }

        /// <summary>
        /// 后置动作
        /// </summary>
        /// <param name="returndata"></param>
        protected void AfterExcute(ActionReturnBase returndata)
        {
        }


        /// <summary>
        /// 执行前工作,用于扩展
        /// </summary>
        /// <param name="paras"></param>
        public virtual void beforeActionExcute(T paras)
        {

        }

        /// <summary>
        /// 执行后工作,用于扩展
        /// </summary>
        /// <param name="paras"></param>
        /// <param name="rts"></param>
        public virtual void afterActionExcute(T paras, F rts)
        {

        }

        /// <summary>
        /// 总Action的入口点
        /// </summary>
        /// <param name="paras">Action的输入参数</param>
        /// <returns>Action的return</returns>
        public virtual ApiReturn Excute(T paras)
        {
            // A new return per call, so messages from an earlier call on the same instance do not
            // carry over.
            this._myReturn = new ApiReturn();
            this._myReturn.Code = 0;

            // With null input nothing runs, and the caller gets the bare return with Code 0 and no
            // Data.
            if (paras != null)
            {
                //校验参数类型
                //参数为扩展类型，则需要在此已经校验
                try
                {                    
                    // Only request DTOs derived from ActionRequestParaBase go through
                    // BeforeValidate; other input types skip it.
                    if (paras is ActionRequestParaBase)
                    {
                        BeforeValidate(paras);
                    }

                    //执行前
                    beforeActionExcute(paras);

                    ExternalExcute(paras);

                    //执行后
                    afterActionExcute(paras, _returnData);

                    //后置处理
                    if (_returnData is ActionReturnBase) AfterExcute(_returnData as ActionReturnBase);
                }
                catch (BusinessException be)
                {
                    // ErrorIcon values are shifted up by one to become EnumErrorType values; an
                    // ErrorIcon of 2, for example, is reported as type 3.
                    int type = (int)be.ErrorIcon + 1;
                    string code = be.ErrorCode;
                    // Text falls back from DetailMessage to ErrorCode and then to the exception's
                    // own Message; since this text is used only when the code is empty, an
                    // exception with no detail reports its Message.
                    string msg = string.IsNullOrEmpty(be.DetailMessage) ? be.ErrorCode : be.DetailMessage;
                    msg = string.IsNullOrEmpty(msg) ? be.Message : msg;

                    if (!string.IsNullOrEmpty(code))
                        SetErrorCode((EnumErrorType)type, code);
                    else
                        SetErrorMessage((EnumErrorType)type, msg);
                }
                catch (Exception ex)
                {
                    // Any other exception becomes a RuntimeError that carries only its Message.
                    SetErrorMessage(EnumErrorType.RuntimeError, ex.Message);
                }

                // Code was set to 0 above and the error setters only fill Msg, so this block also
                // runs after a caught exception, using whatever ReturnData held at that point.
                if (_myReturn.Code < 1)
                {
                    #region 设置默认返回值
                    // The echo fields are set only when both the request and the result use the
                    // base DTO types.
                    if (_returnData is ActionReturnBase && paras is ActionRequestParaBase)
                    {
                        var rd = _returnData as ActionReturnBase;
                        var pr = paras as ActionRequestParaBase;

                        //action
                        rd.action = pr.action;

                        //sessionid
                        if (string.IsNullOrEmpty(pr.sessionId))
                        {
                            // A new GUID is issued only when the request has no session id; when
                            // the request has one, rd.sessionId keeps whatever the subclass set.
                            rd.sessionId = Guid.NewGuid().ToString();
                        }

                        //fromAction
                        if (!string.IsNullOrEmpty(rd.reaction))
                        {
                            // fromAction is recorded only when the result names a follow-up
                            // reaction.
                            rd.fromAction = pr.action;
                        }
                    }
                    #endregion
                    if (this._needSerializerReturnData)
                    {
                        // With serialization on and no data, Data is left unset rather than set to
                        // an empty string.
                        if (this._returnData != null)
                        {
                            System.Web.Script.Serialization.JavaScriptSerializer json = new System.Web.Script.Serialization.JavaScriptSerializer();
                            // Lifts the JavaScriptSerializer length limit so large report payloads
                            // can still be serialized.
                            json.MaxJsonLength = int.MaxValue;
                            string jsonStr = json.Serialize(this._returnData);
                            _myReturn.Data = jsonStr;
                        }
                    }
                    else
                    {
                        // Without serialization, a null result becomes an empty string.
                        this._myReturn.Data = (this._returnData == null ? string.Empty : this._returnData.ToString());
                    }
                }
            }
            return _myReturn;
        }

        /// <summary>
        /// Reads a public property by name through reflection. Value types and string go through
        /// Convert.ChangeType, so an int property can be read as string (5 becomes "5"), and a null
        /// value gives default(VC). Other types are cast directly and throw InvalidCastException on
        /// a mismatch.
        /// </summary>
        public VC GetValueByPropertyName<VC, OI>(OI obj, String propertyName)
        {
            VC vc = default(VC);
            object o = getValue<OI>(obj, propertyName);
            if (typeof(VC).IsValueType || typeof(VC).Name == "String")
            {
                vc = (o != null) ? (VC)Convert.ChangeType(o, typeof(VC)) : default(VC);
            }
            else
            {
                vc = (VC)o;
            }
            return vc;
        }

        private object getValue<OI>(OI obj, String propertyName)
        {
            // GetProperty returns null for an unknown name, so a wrong name ends in
            // NullReferenceException; a null obj fails the same way at GetType.
            return obj.GetType().GetProperty(propertyName).GetValue(obj, null);
        }

    }

}
