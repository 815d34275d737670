/*
 * Declares ISelfUpgrade, whose Update method receives an UpdateContext. The context is a
 * serializable set of settable properties: a version, a product, a database session, a free-form
 * string parameter, a product-upgrade flag, and a low-end and high-end product pair. No property
 * is checked or given a default, so an implementer must handle any value the caller leaves null.
 */
using System;

namespace Ufida.T.SM.Upgrade.Interface
{

    [Serializable]
    public class UpdateContext
    {
        private Ufida.T.SM.AccountInfo.DTO.TongVersion version;
        private Ufida.T.SM.AccountInfo.DTO.Product product;
        /// <summary>
        /// This is typed as object, so an implementer must cast it to whatever session type the
        /// caller stored.
        /// </summary>
        private object dbSession;
        private string parameter;
        private bool isProductUpgrade;
        private Ufida.T.SM.AccountInfo.DTO.Product lowEndProduct;
        private Ufida.T.SM.AccountInfo.DTO.Product highEndProduct;

        public Ufida.T.SM.AccountInfo.DTO.TongVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        public Ufida.T.SM.AccountInfo.DTO.Product Product
        {
            get { return product; }
            set { product = value; }
        }

        public object DbSession
        {
            get { return dbSession; }
            set { dbSession = value; }
        }

        public string Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        public bool IsProductUpgrade
        {
            get { return isProductUpgrade; }
            set { isProductUpgrade = value; }
        }

        public Ufida.T.SM.AccountInfo.DTO.Product LowEndProduct
        {
            get { return lowEndProduct; }
            set { lowEndProduct = value; }
        }

        public Ufida.T.SM.AccountInfo.DTO.Product HighEndProduct
        {
            get { return highEndProduct; }
            set { highEndProduct = value; }
        }
    }

    //待升级的升级工具，接口
    public interface ISelfUpgrade
    {
        void Update(UpdateContext context);
    }
}
