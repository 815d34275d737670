/*
 * Reads the server's hosts, ports, version and edition from the settings, each with a default, and
 * parses the deployment, product line and edition names into enums. The static fields are read
 * once, when the class is first used, so later setting changes are not seen. A non-numeric port or
 * number setting makes int.Parse throw at that point.
 */
using System;
using System.Text.RegularExpressions;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Platform;

namespace Ufida.T.EAP.Aop.Server
{
    /// <summary>The server's constants, read from the settings (hosts and ports point at this machine).</summary>
    public static class ServerConstants
    {
        public static string taskServer = Settings.Get("TaskServer", "127.0.0.1");
        public static int TaskPort = int.Parse(Settings.Get("TaskPort", "8091"));
        public static int AsyncTaskPort = int.Parse(Settings.Get("AsyncTaskPort", "8092"));
        public static int WebPort = int.Parse(Settings.Get("WebPort", "8080"));
        public static int sessionTime = int.Parse(Settings.Get("SessionTime", "18000000"));
        public static string versionNo = Settings.Get("VersionNo", "1830");
        public static string productEdition = Settings.Get("ProductEdition", "");
        public static int Tracing = int.Parse(Settings.Get("Tracing", "0"));

        public static TPDeployment.DeploymentType GetDeploymentType()
        {
            // Enum.Parse is case-sensitive here and throws on a name that is not a member.
            return (TPDeployment.DeploymentType)Enum.Parse(typeof(TPDeployment.DeploymentType), Settings.Get("DeploymentType", "Standard"));
        }

        public static TPDeployment.ProductLine GetProductlineType()
        {
            return (TPDeployment.ProductLine)Enum.Parse(typeof(TPDeployment.ProductLine), Settings.Get("ProductLine", "Enterprise"));
        }

        /// <summary>The product line's environment: versionFlag, the prefix of version numbers (setting VersionFlag).</summary>
        public static dynamic GetProductlineEnvContext()
        {
            dynamic context = new System.Dynamic.ExpandoObject();
            // Empty when VersionFlag is not set.
            context.versionFlag = Settings.Get("VersionFlag", string.Empty);
            return context;
        }

        /// <summary>Whether a value carries SQL that could break out of the text it is put in.</summary>
        public static bool BadWords(string value)
        {
            return value != null && Regex.IsMatch(value, @"'|;|--|/\*|\b(exec|execute|insert|delete|update|drop|truncate|declare)\b", RegexOptions.IgnoreCase);
        }

        public static SpecialEditionType GetEditionType()
        {
            return (SpecialEditionType)Enum.Parse(typeof(SpecialEditionType), Settings.Get("EditionType", "Standard"));
        }
    }
}
