/*
 * Dialog that adds one exclusion rule to the excluded-titles configuration file, made of a site
 * part of a URL, a label and a matching mode. The caller must call InitParameters before the form
 * is shown, because the Load handler derives the site from the stored URL and pre-fills the label.
 * On OK the rule is checked against the existing rows, encoded as one line and appended through a
 * temporary copy of the file; Cancel only closes the form.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace MultiSearch
{
    public partial class frmExcludeLabel : Form
    {
        string gsBaseUrl;
        string gsLabel;

        public frmExcludeLabel()
        {
            this.InitializeComponent();

            this.Text = lib_Config.GetLocaleString("formExcludeLabel");
            this.lblInfos.Text = lib_Config.GetLocaleString("formExcludeLabelInfos");
            this.lblSearchSite.Text = lib_Config.GetLocaleString("formLabelSearchSite");
            this.btnOk.Text = lib_Config.GetLocaleString("formButtonOK");
            this.btnCancel.Text = lib_Config.GetLocaleString("formButtonCancel");
            this.cbxIgnoreCase.Text = lib_Config.GetLocaleString("formIgnoreCase");

            // The item order fixes the mode number saved by btnOk_Click: index 0 matches, 1 starts
            // with, 2 ends with, 3 contains.
            cbxMatchMode.Items.Clear();
            cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListMatches"));
            cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListStartsWith"));
            cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListEndsWith"));
            cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListContains"));
        }

        public void InitParameters(string sBaseUrl, string sLabel)
        {
            gsBaseUrl = sBaseUrl;
            gsLabel = sLabel;
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            int nStartHost = gsBaseUrl.IndexOf("://");
            int nEndHost = gsBaseUrl.IndexOf('/', nStartHost + 3);
            int nStart = nStartHost;
            int nStartSub = gsBaseUrl.LastIndexOf('.', nEndHost);
            if (nStartSub > -1)
                nStartSub = gsBaseUrl.LastIndexOf('.', nStartSub - 1);
            if (nStartSub > -1)
                nStart = nStartSub;
            string sBaseDomainName = gsBaseUrl.Substring(nStart, nEndHost - nStart + 1);
            tbxSearchUrl.Text = sBaseDomainName;

            txbNewExclusion.Text = gsLabel;
            cbxMatchMode.SelectedIndex = 0;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The site is lower-cased here and in each existing row, so the duplicate test
                // ignores its case, while the label must match exactly; the mode is not compared,
                // so the same site and label cannot be added twice with different modes.
                string sBaseDomainName = tbxSearchUrl.Text.ToLower();
                string sLabel = txbNewExclusion.Text;

                string sExcludeConfigFile = Program.gsConfExcludedTitles;
                List<string[]> oConfig = lib_Config.ReadConfig(
                    sExcludeConfigFile, Program.gnConfMinColExcludedTitles, Program.gcConfigSeparator);
                foreach (string[] sColumns in oConfig)
                {
                    if (sColumns[0].ToLower() == sBaseDomainName && sColumns[1] == sLabel)
                    {
                        MessageBox.Show(lib_Config.GetLocaleString("errExcludeLabelAlreadyInMsg"),
                            lib_Config.GetLocaleString("errNoModificationSaved"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                string sAppendingRow = sBaseDomainName + '|' + sLabel;
                // The mode number is twice the list index, plus one when case is ignored: ends
                // with (2) ignoring case gives 5, and the row becomes site|label|5; 0, an exact
                // case-sensitive match, is left out of the row.
                int intCompareMethod = cbxMatchMode.SelectedIndex * 2;
                if (cbxIgnoreCase.Checked)
                    intCompareMethod = intCompareMethod + 1;
                if (intCompareMethod > 0)
                    sAppendingRow = sAppendingRow + '|' + intCompareMethod;

                string sOrgFile = sExcludeConfigFile;
                string sBakFile = sOrgFile + ".temp";
                // The row is appended to a copy first, so the original file stays whole until the
                // append has succeeded; the copy then takes its place.
                File.Copy(sOrgFile, sBakFile, true);

                StreamWriter file = new StreamWriter(sBakFile, true, Encoding.UTF8);
                file.WriteLine(sAppendingRow);
                file.Close();

                File.Delete(sOrgFile);
                File.Move(sBakFile, sOrgFile);

                Close();
            }
            catch (Exception ex)
            {
                Program.ExceptionMessage(ex);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
