/*
 * Builds a ProductUpgradeInfo from two product codes and versions, asks UpgradeAdvisor whether the
 * low-end install can move to the high-end one, and prints the verdict.
 */
using System;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Upgrade.Interface;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 038: the upgrade-path rule. Input: lowProductCode lowVersion highProductCode highVersion,
    /// e.g. `cwtpop 12.100.000.0000 yytpro 12.100.000.0000`.
    /// </summary>
    public static class Example038
    {
        public static void Run(string[] input)
        {
            ProductUpgradeInfo info = new ProductUpgradeInfo();
            info.LowEndProduct = UpgradeAdvisor.GetProduct(input[0]);
            info.LowEndVersion = new TongVersion(input[1]);
            info.HighEndProduct = UpgradeAdvisor.GetProduct(input[2]);
            info.HighEndVersion = new TongVersion(input[3]);
            string message = null;
            // CheckCanUpgrade fills message through ref; the message is printed only when the
            // answer is false.
            bool can = UpgradeAdvisor.CheckCanUpgrade(info, ref message);
            Console.WriteLine("{0} {1} -> {2} {3}: CheckCanUpgrade={4}{5}", info.LowEndProduct, info.LowEndVersion,
                info.HighEndProduct, info.HighEndVersion, can, can ? "" : " (" + message + ")");
        }
    }
}
