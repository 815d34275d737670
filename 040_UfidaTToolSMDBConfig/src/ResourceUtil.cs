/*
 * Loads the string entries of SetupToolResource.resx from the application's startup folder into a
 * static dictionary and serves lookups by name. GetResource fills the dictionary on its first call
 * by running InitDictionary, and every later call reads only the dictionary in memory.
 */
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
        /// Stays null until the first GetResource call; InitDictionary assigns a new instance
        /// before reading the file.
        /// </summary>
        private static Dictionary<string, string> dic;



        private static void InitDictionary()
        {

            ILog log = LogManager.GetLogger("ResourceUtil Class ");

            log.Info("InitDictionary() Begin");

            dic = new Dictionary<string, string>();

            string resxPath = Application.StartupPath + @"\SetupToolResource.resx";

            log.Info("InitDictionary Path:" + resxPath);

            using (ResXResourceReader reader = new ResXResourceReader(resxPath))
            {

            IDictionaryEnumerator entries = reader.GetEnumerator();

            while (entries.MoveNext())

            {

                string key = entries.Key.ToString();

                // Keys and values are stored as their ToString text, so a non-string resource is
                // kept as its type's string form.
                string value = entries.Value.ToString();

                // Add throws on a duplicate key.
                dic.Add(key, value);



            }

            }

            log.Info("InitDictionary() End");

        }







        public static string GetResource(string sourceName)

        {

            if (dic == null)

            {

                InitDictionary();

            }

            // The indexer throws KeyNotFoundException for a name that is not in the file.
            return dic[sourceName]; ;

        }



    }

}
