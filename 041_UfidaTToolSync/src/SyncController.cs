// Written for the tool (not in the repo): the wizard driver its pages call (FormBase.controller).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync
{
    /// <summary>向导：凭证选项、档案选项、同步，一次显示一页</summary>
    public class SyncController
    {
        private readonly List<FormBase> forms = new List<FormBase>();
        private int current;

        public SyncController(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig)
        {
            // Mono's DateTimePicker takes a Text only in its own pattern (the long date): the tool's dates are yyyy-MM-dd
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.DateTimeFormat.LongDatePattern = "yyyy-MM-dd";
            Thread.CurrentThread.CurrentCulture = culture;
            forms.Add(new DocOption(syncConfigInfo, etySyncConfig));
            forms.Add(new ArchiveOption(syncConfigInfo, etySyncConfig));
            forms.Add(new SyncProgress(syncConfigInfo, etySyncConfig));
            forms.ForEach(f => { f.controller = this; f.Load += delegate { Fit(f); }; });
        }

        public bool IsFirstForm { get { return current == 0; } }

        public bool IsLastForm { get { return current == forms.Count - 1; } }

        public FormBase CurrentForm { get { return forms[current]; } }

        public void GoNext() { Show(current + 1); }

        public void GoPrev() { Show(current - 1); }

        public void Show(int index)
        {
            FormBase old = forms[current];
            current = index;
            forms[current].Show(); // shown first: on Mono a grid makes a data source's columns only once it is shown
            forms[current].FormRefresh();
            forms[current].DisableButtons();
            if (old != forms[current]) old.Hide();
        }

        /// <summary>On Mono the base's and the page's autoscale both move the buttons (下一步, 同步 ...): the page grows to hold them before it is placed.</summary>
        private static void Fit(FormBase form)
        {
            foreach (Button button in form.Controls.OfType<Button>())
            {
                form.ClientSize = new Size(Math.Max(form.ClientSize.Width, button.Right + 8), Math.Max(form.ClientSize.Height, button.Bottom + 8));
            }
        }

        public void FinishSync()
        {
            Application.Exit();
        }
    }
}
