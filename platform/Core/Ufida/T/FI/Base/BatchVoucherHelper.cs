using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.Platform;

namespace Ufida.T.FI.Base
{
    /// <summary>The batch-voucher log: one file per user and kind in the log folder.</summary>
    public static class BatchVoucherHelper
    {
        public static void WriteBatchVoucherLog(List<string> messages, string userName, int kind)
        {
            string folder = Settings.LogFolder;
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "BatchVoucher_" + userName + "_" + kind + ".log"), messages);
        }
    }
}
