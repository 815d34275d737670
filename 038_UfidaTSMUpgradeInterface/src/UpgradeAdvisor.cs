/*
 * Decides whether an account set may move from a low-end version and product to a high-end one,
 * and maps product code strings to the Product enum. CheckCanUpgrade compares the versions first
 * and then applies a per-product list of allowed targets.
 */
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Upgrade.Interface;

namespace Ufida.T.SM.Upgrade.Interface
{    
    public class UpgradeAdvisor
    {
        /// <summary>
        /// Returns true only for an allowed pair. The message is overwritten on every call,
        /// including when the result is true, so it is meaningful only when the result is false.
        /// </summary>
        public static bool CheckCanUpgrade(ProductUpgradeInfo info, ref string message)
        {
            // This is set first so that every refusal that just breaks out of a switch reaches the
            // final return false with this text.
            message = "必须选择低版本或低端产品的账套,才能升级!";
            // With equal versions, only a higher product is allowed. For example, TG may go to TY,
            // TP or TACC, but TG to TG is refused.
            if (info.LowEndVersion.CompareTo(info.HighEndVersion) == 0)
            {
                switch (info.LowEndProduct)
                {
                    case Product.TG:
                        if (info.HighEndProduct == Product.TY || info.HighEndProduct == Product.TP
                            || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.TY:
                        if (info.HighEndProduct == Product.TP
                            || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.TP:
                        if (info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.CWGX:
                        if (info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.HXGX:
                        if (info.HighEndProduct == Product.TACC || info.HighEndProduct == Product.CWGX)
                            return true;
                        break;                      
                    case Product.TACC:
                        // No target is listed for TACC when the versions are equal.
                        return false;                       
                    default:
                        message = "未知版本,不能升级!";
                        return false;
                }
            }
            else if (info.LowEndVersion.CompareTo(info.HighEndVersion) < 0)
            {
                switch (info.LowEndProduct)
                {
                    case Product.TG:
                        if (info.HighEndProduct == Product.TG || info.HighEndProduct == Product.TY
                            || info.HighEndProduct == Product.TP || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.TY:                        
                        if (info.HighEndProduct == Product.TY || info.HighEndProduct == Product.TP
                             || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.TP:
                        if (info.HighEndProduct == Product.TP || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.CWGX:
                        if (info.HighEndProduct == Product.CWGX || info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    case Product.HXGX:
                        if (info.HighEndProduct == Product.HXGX || info.HighEndProduct == Product.TACC
                            || info.HighEndProduct == Product.CWGX)
                            return true;
                        break;
                    case Product.TACC:
                        if (info.HighEndProduct == Product.TACC)
                            return true;
                        break;
                    default:
                        message = "未知版本,不能升级!";
                        return false;
                }

            }
            // This is reached when the target version is older, or when the target is not in the
            // product's list.
            return false;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, so "CGTSTD" gives TG. No code maps to TP,
        /// and a null string throws NullReferenceException.
        /// </summary>
        public static Product GetProduct(string product)
        {
            switch (product.ToLower())
            {
                case "cgtstd":
                    return Product.TG;
                case "ywtpro":
                    return Product.TY;
                case "yytpro":
                    return Product.TACC;
                case "cwtpro":
                    return Product.CWGX;
                case "cwtpop":
                    return Product.HXGX;                
                default:
                    // Any other code, including an empty string, throws instead of returning a
                    // default.
                    throw new System.Exception("产品错误");
            }
        }
    }
}
