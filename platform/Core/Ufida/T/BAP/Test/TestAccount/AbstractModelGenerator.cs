/*
 * Generates test data. TestAccountDispatcher runs Generate on each AbstractModelGenerator plugin,
 * and the module and entity generators write their progress through Loger.
 */
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Logging;

namespace Ufida.T.BAP.Test.TestAccount
{
    /// <summary>一类档案（实体）要生成多少条演示数据</summary>
    public class EntityGenerateDescription
    {
        public string EntityName { get; set; }
        /// <summary>
        /// By default one record is generated and the entity is selected.
        /// </summary>
        public int GenerateCount { get; set; } = 1;
        public bool Selected { get; set; } = true;
    }

    /// <summary>生成测试账套的选项：单据日期从 MinDate 起</summary>
    public static class GenerateTestDataManager
    {
        public static class GenerateOption
        {
            /// <summary>
            /// This is set once, when the type is first used, to 60 days before that day; it does
            /// not move forward on later days.
            /// </summary>
            public static System.DateTime MinDate = System.DateTime.Today.AddDays(-60);
        }
    }

    public static class GenerateHelper
    {
        static readonly System.Random random = new System.Random();

        /// <summary>0 到 max（不含）的随机数</summary>
        public static int RandomCount(int max) { return random.Next(max); }
    }

    /// <summary>生成测试账套的日志</summary>
    public static class Loger
    {
        public static void Write(string message) { LogManager.GetLogger("TestAccount").Info(message); }
    }

    /// <summary>一个模块的演示数据生成：Generate 依次生成它的档案</summary>
    public abstract class AbstractModelGenerator
    {
        public abstract void Generate();

        protected void SetState(string module, string state) { Loger.Write(module + ": " + state); }

        /// <summary>
        /// Each call returns a new description with the defaults of one record and selected.
        /// </summary>
        protected EntityGenerateDescription GetDescription(string entityName) { return new EntityGenerateDescription { EntityName = entityName }; }
    }

    /// <summary>一种档案的演示数据生成</summary>
    public abstract class AbstractEntityGenerator
    {
        public virtual void GenerateEntity(EntityGenerateDescription description) { Generate(description); }

        /// <summary>
        /// The zero-based index is logged as one-based; for example, index 2 of count 5 logs "Name
        /// 3/5".
        /// </summary>
        protected void WriteLog(EntityGenerateDescription description, int index) { Loger.Write(description.EntityName + " " + (index + 1) + "/" + description.GenerateCount); }

        public abstract void Generate(EntityGenerateDescription description);

        public abstract Ufida.T.EAP.Domains.DTO InstanceHeader();

        public abstract Ufida.T.EAP.Domains.DTO InstanceDetail();
    }

    /// <summary>生成测试账套：每个模块的生成器 Generate</summary>
    public static class TestAccountDispatcher
    {
        public static void Generate()
        {
            // Generators run one after another, in the order Plugins.Of returns them.
            foreach (AbstractModelGenerator g in Plugins.Of<AbstractModelGenerator>()) g.Generate();
        }
    }
}
