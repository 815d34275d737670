/*
 * A serializable request that carries a database name, a program version and a product. All three
 * are plain strings with no checks, and IAllowAnUpgrade.Check takes this request as its input.
 */
using System;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public sealed class AllowAnUpgradeQuery
    {
        private string currentDBName;

        public string CurrentDBName
        {
            get { return currentDBName; }
            set { currentDBName = value; }
        }

        private string programVersion;

        public string ProgramVersion
        {
            get { return programVersion; }
            set { programVersion = value; }
        }

        private string product;

        public string Product
        {
            get { return product; }
            set { product = value; }
        }
    }
}
