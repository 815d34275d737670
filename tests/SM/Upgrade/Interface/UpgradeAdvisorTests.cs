/*
 * Builds a ProductUpgradeInfo from two product codes and two version strings, asks
 * UpgradeAdvisor.CheckCanUpgrade whether the low end may move to the high end, and reads the
 * refusal text it fills by ref. The cases are an equal version moving only to a higher product, a
 * lower version keeping its product, a higher version being refused, and an unknown code throwing.
 */
using System;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Upgrade.Interface;
using Xunit;

namespace Ufida.T.Tests.SM.Upgrade.Interface
{
    public class UpgradeAdvisorTests
    {
        /// <summary>
        /// The message starts as null, so a passing check may leave it null; codes are looked up as
        /// given, in either letter case.
        /// </summary>
        private static bool check(string low, string lowVersion, string high, string highVersion, out string message)
        {
            ProductUpgradeInfo info = new ProductUpgradeInfo();
            info.LowEndProduct = UpgradeAdvisor.GetProduct(low);
            info.LowEndVersion = new TongVersion(lowVersion);
            info.HighEndProduct = UpgradeAdvisor.GetProduct(high);
            info.HighEndVersion = new TongVersion(highVersion);
            message = null;
            return UpgradeAdvisor.CheckCanUpgrade(info, ref message);
        }

        // J137: 同版本只能升到高端产品（核心→财务→T+）
        [Fact]
        public void SameVersionMovesOnlyUp()
        {
            string message;
            Assert.True(check("CWTPOP", "12.100.000.0000", "cwtpro", "12.100.000.0000", out message));
            Assert.False(check("cwtpro", "12.100.000.0000", "cwtpop", "12.100.000.0000", out message));
            Assert.Equal("必须选择低版本或低端产品的账套,才能升级!", message);
        }

        [Fact]
        public void LowerVersionKeepsEditionHigherIsRefused()
        {
            string message;
            Assert.True(check("yytpro", "12.000.000.0000", "yytpro", "12.100.000.0000", out message));
            Assert.False(check("cgtstd", "12.200.000.0000", "yytpro", "12.100.000.0000", out message));
            Assert.Equal("产品错误", Assert.Throws<Exception>(() => UpgradeAdvisor.GetProduct("tp")).Message);
        }
    }
}
