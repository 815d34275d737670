using System.Collections.Generic;


using System.Resources;

using System.Collections;

using System.Windows.Forms;

using Ufida.T.EAP.Logging;




namespace Ufida.T.Tool.SM.DBConfig

{
    public static class ResourceUtil

    {

     

        /// <summary>
        /// Filled lazily on first use and never reloaded. The check is not thread-safe, so a
        /// concurrent first call can rebuild it.
        /// </summary>
        private static Dictionary<string, string> dic;



        private static void InitDictionary()
        {

            ILog tmpLog = LogManager.GetLogger("ResourceUtil Class ");

            tmpLog.Info("InitDictionary() Begin");

            dic = new Dictionary<string, string>();

            string tempPath = Application.StartupPath + @"\SetupToolResource.resx";

            tmpLog.Info("InitDictionary Path:" + tempPath);

            using (ResXResourceReader rsxr = new ResXResourceReader(tempPath))
            {

            IDictionaryEnumerator tmpIDic = rsxr.GetEnumerator();

            while (tmpIDic.MoveNext())

            {

                string key = tmpIDic.Key.ToString();

                string value = tmpIDic.Value.ToString();

                // Add throws on a duplicate key.
                dic.Add(key, value);



            }

            }

            tmpLog.Info("InitDictionary() End");

        }







        public static string GetResource(string sourceName)

        {

            if (dic == null)

            {

                InitDictionary();

            }

            // An unknown name throws KeyNotFoundException. A missing .resx file fails on the first
            // lookup.
            return dic[sourceName]; ;

        }



    }

}
