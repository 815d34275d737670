/*
 * Copies files and runs one method from a package assembly by reflection, from an object that
 * derives from MarshalByRefObject so another application domain can call it through a proxy. A
 * caller first sets the unzip and run folders with InitPath. Invoke then loads the package from
 * the run folder and passes the unzip folder on as an argument.
 */
using System;
using Ufida.T.SM.Top.Interface;
using System.Runtime.Remoting;

namespace Ufida.T.SM.Top.Service
{
	/// <summary>
	/// 在多个应用程序域之间传递和使用对象
	///	在一个单独的应用程序域内调用对象中方法
	/// </summary>
    public class TopAppNewAppDomainObjectService : MarshalByRefObject,IRemotingTypeInfo, ITopAppNewAppDomainObjectService
    {
        #region//构造函数

        public TopAppNewAppDomainObjectService()
        {
        }
        #endregion

        #region//IRemotingTypeInfo 成员
        /// <summary>
        /// Both reading and writing the type name throw NotSupportedException.
        /// </summary>
        public string TypeName
        {
            get
            {
                throw new System.NotSupportedException();
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }
        public void CopyDlltoServer(string sourcefullFilePath, string targetFullFileName)
        {
            // A copy failure is kept here rather than thrown, so the check below decides
            // whether the call fails.
            Exception ex = null;
            try
            {
                var fileInfo = new System.IO.FileInfo(sourcefullFilePath);
                try
                {
                    // Copying overwrites any existing target, and the times below then stamp the
                    // target with the current time rather than the source's.
                    fileInfo.CopyTo(targetFullFileName, true);
                    //修改处理
                    System.IO.File.SetCreationTime(targetFullFileName, DateTime.Now);
                    System.IO.File.SetLastWriteTime(targetFullFileName, DateTime.Now);
                }
                catch (Exception ee)
                {
                    ex = ee;
                }
            }
            catch (Exception ee)
            {
                ex = ee;
            }
            finally
            {
                // The call fails when the copy failed or the target file is absent.
                if (ex != null || !System.IO.File.Exists(targetFullFileName))
                {
                    if (ex != null)
                    {
                        // The message joins both paths with the text of the underlying error.
                        throw new Exception(sourcefullFilePath + "拷贝到" + targetFullFileName + "失败," + ex.Message);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
        }
        public object Invoke(string appKey, string connStr, bool isAppUpdate)
        {
            var dllFileName = "Lanmeria.TP.TOP.Package.dll";
            var typeName = "Lanmeria.TP.TOP.Package.Import.ImportService";
            var methodName = "GeneSqlScript";
            // These must match the target method's parameters exactly, which here are string,
            // string, string and bool. UnzipPath.GetType() also needs InitPath to have set a
            // non-null unzip path first.
            var types = new Type[] { appKey.GetType(), this.UnzipPath.GetType(), "connStr".GetType(), isAppUpdate.GetType() };
            var parameters = new object[] { appKey, this.UnzipPath, connStr, isAppUpdate };
            // The assembly loads into the domain hosting this object, since calls through the
            // proxy run there.
            var assembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(this.DllRunPath, dllFileName));
            var instance = assembly.CreateInstance(typeName);
            // GetMethod gives null when no public method matches, and the Invoke call below then
            // fails.
            var method = instance.GetType().GetMethod(methodName, types);
            var result = method.Invoke(instance, parameters);
            return result;
        }
        /// <summary>
        /// Must run before Invoke, which reads both paths.
        /// </summary>
        public void InitPath(string unzippath, string dllrunpath)
        {
            this.UnzipPath = unzippath;
            this.DllRunPath = dllrunpath;
        }
        /// <summary>
        /// Returning true lets a remoting proxy for this object be cast to any requested type.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }
        public string UnzipPath { get; set; }
        public string DllRunPath { get; set; }
        #endregion
    }
}
