/*
 * Checks that cache-sync messages published through the service factory drop cached data, using
 * cache templates seeded by the constructor. A message names a table, template name and rule. The
 * matching template's key pattern is filled with the message's parameter values to find the cache.
 * Then either the listed keys are removed, or the whole cache and caches whose names start with it
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.RedisTool.Interface;
using Ufida.T.EAP.VCache;
using Xunit;

namespace Ufida.T.Tests.RedisMessage
{
    /// <summary>J026: cache-sync messages published through the platform reach RedisMssageHandler, which drops the named cache entries.</summary>
    public class CacheSyncTests
    {
        public CacheSyncTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-013-" + Guid.NewGuid().ToString("N")));
            // Four templates: two rules for 'inv' (per record and whole table), one for 'opt', and
            // 'bad', whose pattern uses {1} while the messages supply only one parameter value.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter").executeNonQuery("insert into EAP_CacheTemplate(name,cachekey,tablename,ruleid) values"
                + "('inv','Inv_{0}','AA_Inventory',1),('inv','InvAll_{0}','AA_Inventory',2),('opt','Opt_{0}','eap_option',5),('bad','X_{1}','AA_Bad',2)");
        }

        /// <summary>
        /// Keys are sent as strings with KeyType int, so they have to be converted before they can
        /// match keys stored as numbers.
        /// </summary>
        private static void Publish(string table, string name, int rule, string[] paras, params object[] keys)
        {
            ServiceFactory.getService<ICacheSyncService>().Publish(new List<MsgBody> { new MsgBody { ID = "m", MsgType = table, Name = name, RuleID = rule,
                TemplateParamValues = paras, Keys = new List<object>(keys), KeyType = "int" } });
        }

        [Fact]
        public void J026_records_caches_and_prefixed_caches_are_dropped()
        {
            ICache inv = CacheManager.getMemoryCache("Inv_ds1");
            inv.Add(5, "five");
            inv.Add(6L, "six");
            inv.Add(7, "seven");
            // Strings "5" and "6" remove both the int key 5 and the long key 6, leaving only 7.
            Publish("AA_Inventory", "inv", 1, new[] { "ds1" }, "5", "6");
            Assert.Equal(new object[] { 7 }, inv.Keys.Cast<object>());
            CacheManager.getMemoryCache("InvAll_ds1").Add("k", 1);
            // Rule 2 with no keys drops the whole InvAll_ds1 cache rather than single entries.
            Publish("AA_Inventory", "inv", 2, new[] { "ds1" });
            Assert.False(CacheManager.HasCache("InvAll_ds1"));
            CacheManager.getMemoryCache("Opt_ds1_a");
            CacheManager.getMemoryCache("Opt_ds2");
            // Filling the pattern gives Opt_ds1, so Opt_ds1_a goes while Opt_ds2 stays.
            Publish("eap_option", "opt", 5, new[] { "ds1" });
            Assert.False(CacheManager.HasCache("Opt_ds1_a"));
            Assert.True(CacheManager.HasCache("Opt_ds2"));
        }

        [Fact]
        public void A_template_missing_its_parameter_or_no_template_drops_nothing()
        {
            CacheManager.getMemoryCache("X_");
            CacheManager.getMemoryCache("Inv_ds3").Add(1, 1);
            // The {1} placeholder has nothing to fill it, and rule 3 has no template, so neither
            // message removes anything.
            Publish("AA_Bad", "bad", 2, new[] { "ds1" });
            Publish("AA_Inventory", "inv", 3, new[] { "ds3" });
            Assert.True(CacheManager.HasCache("X_"));
            Assert.True(CacheManager.getMemoryCache("Inv_ds3").Contains(1));
        }
    }
}
