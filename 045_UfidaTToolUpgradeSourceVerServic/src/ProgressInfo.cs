namespace Ufida.T.Tool.Upgrade.SourceVer.Service
{
	/// <summary>
	/// 升级进度：提示信息及进度值(0-100)
	/// </summary>
	public class ProgressInfo
	{
		public string Message;
		public int ProgessValue;
	}

	/// <summary>
	/// 升级进度回调
	/// </summary>
	public delegate void ProgressDelegate(ProgressInfo progressInfo);

	/// <summary>
	/// 当前升级的数据库（Common.upgradeDbType）；代码中未用到其成员
	/// </summary>
	public enum UpgradeDBType
	{
	}
}
