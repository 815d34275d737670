/*
 * Shows a fixed checklist of sync function names. Clicking the button copies the checked names
 * into a public list and closes the form, and the caller reads that list after ShowDialog returns.
 * If the dialog is closed any other way, or nothing is checked, the list stays empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ufida.T.Tool.Sync
{
    public partial class FormFunctionSelection : Form
    {
        /// <summary>
        /// Filled only by button1_Click, in checklist order, and starts empty for each new dialog
        /// instance.
        /// </summary>
        public List<string> FunctionSelection = new List<string>();
        public FormFunctionSelection()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemChecked(i))
                {
                    // The displayed item text is what gets stored, so these strings are the keys
                    // that SyncProgress compares against task captions; renaming an item changes
                    // which tasks pass its filter.
                    FunctionSelection.Add(checkedListBox1.Items[i].ToString());
                }
            }
            this.Close();
        }

        private void FormFunctionSelection_Load(object sender, EventArgs e)
        {
            // Items are added on Load, all unchecked, so every dialog opens with no function
            // selected.
            checkedListBox1.Items.Add("公共数据",false);
            checkedListBox1.Items.Add("基础档案-部门", false);
            checkedListBox1.Items.Add("基础档案-人员",false);
            checkedListBox1.Items.Add("仓库", false);
            checkedListBox1.Items.Add("账号", false);
            checkedListBox1.Items.Add("结算方式", false);
            checkedListBox1.Items.Add("货位", false);
            checkedListBox1.Items.Add("出入库类别", false);
            checkedListBox1.Items.Add("费用", false);
            checkedListBox1.Items.Add("收入",false);
            checkedListBox1.Items.Add("票据用途", false);
            checkedListBox1.Items.Add("计量单位组", false);
            checkedListBox1.Items.Add("计量单位", false);
            checkedListBox1.Items.Add("存货分类", false);
            checkedListBox1.Items.Add("存货", false);
            checkedListBox1.Items.Add("收付结算设置-币种", false);
            checkedListBox1.Items.Add("基础档案-地区", false);
            checkedListBox1.Items.Add("基础档案-往来单位分类", false);
            checkedListBox1.Items.Add("基础档案-往来单位", false);
            checkedListBox1.Items.Add("基础档案-科目", false);
            checkedListBox1.Items.Add("项目分类", false);
            checkedListBox1.Items.Add("项目", false);
            checkedListBox1.Items.Add("凭证类别", false);
            checkedListBox1.Items.Add("基础档案-机构", false);
            checkedListBox1.Items.Add("自定义档案结构",false);
            checkedListBox1.Items.Add("自定义档案", false);
            checkedListBox1.Items.Add("现金流量项目大类", false);
            checkedListBox1.Items.Add("现金流量项目", false);
            checkedListBox1.Items.Add("凭证",false);
        }
    }
}
