/*
 * Builds up to four exclusion patterns from one URL, lets the user pick or edit one and choose a
 * match mode, then appends it to the excluded-sites config file. InitParameters must be called
 * before the form loads, because Form2_Load splits the stored URL. Choosing a radio button copies
 * its pattern into the text box and presets the match mode. The mode indices follow the order the
 * constructor adds them: 0 contains, 1 starts with, 2 ends with, 3 matches.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace MultiSearch
{
    public partial class frmExcludeUrl : Form
    {

        private String gsUrl;

        public frmExcludeUrl()
        {
            InitializeComponent();
            this.Text = lib_Config.GetLocaleString("formExcludeLabel");
            this.lblInfos.Text = lib_Config.GetLocaleString("formExcludeUrlInfos");
            this.btnOk.Text = lib_Config.GetLocaleString("formButtonOK");
            this.btnCancel.Text = lib_Config.GetLocaleString("formButtonCancel");

            this.cbxMatchMode.Items.Clear();
            this.cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListContains"));
            this.cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListStartsWith"));
            this.cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListEndsWith"));
            this.cbxMatchMode.Items.Add(lib_Config.GetLocaleString("formListMatches"));
        }

        public void InitParameters(String sUrl)
        {
            gsUrl = sUrl;
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            int nStartHost = gsUrl.IndexOf("://");
            int nEndHost = gsUrl.IndexOf('/', nStartHost + 3);
            String sSiteCase3 = gsUrl.Substring(0, nEndHost + 1);

            int nSearchFrom = nStartHost + 2;
            int nStartSub2 = gsUrl.LastIndexOf('.', nEndHost);
            if (nStartSub2 > -1)
            {
                nStartSub2 = gsUrl.LastIndexOf('.', nStartSub2 - 1);
            }
            if (nStartSub2 > -1)
            {
                nSearchFrom = nStartSub2;
            }
            String sSiteCase1 = gsUrl.Substring(nSearchFrom, nEndHost - nSearchFrom + 1);

            // Case 2 runs from the same start up to the next slash: ".example.com/path" in the
            // example. If the URL has no slash after the host's, the whole URL is used.
            int nEndSite = gsUrl.IndexOf('/', nEndHost + 1);
            String sSiteCase2 = gsUrl;
            if (nEndSite > -1)
            {
                sSiteCase2 = gsUrl.Substring(nSearchFrom, nEndSite - nSearchFrom);
            }
            
            // A single & in a Windows Forms control text marks a mnemonic, so ampersands are
            // doubled here and halved again when copied to the text box.
            this.rbnCase1.Text = sSiteCase1.Replace("&", "&&");
            this.rbnCase2.Text = sSiteCase2.Replace("&", "&&");
            this.rbnCase3.Text = sSiteCase3.Replace("&", "&&");
            this.rbnCase4.Text = gsUrl.Replace("&", "&&");

            this.cbxMatchMode.SelectedIndex = 0;
        }

        private void rbnCase_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rbnSender = (RadioButton)sender;
            this.txbNewExclusion.Text = rbnSender.Text.Replace("&&", "&");

            switch (rbnSender.Name)
            {
                case "rbnCase1": 
                    this.cbxMatchMode.SelectedIndex = 0;
                    break;
                case "rbnCase2":
                    this.cbxMatchMode.SelectedIndex = 0;
                    break;
                case "rbnCase3":
                    this.cbxMatchMode.SelectedIndex = 1;
                    break;
                case "rbnCase4":
                    this.cbxMatchMode.SelectedIndex = 3;
                    break;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Both the new entry and each stored first column are lowercased, so a duplicate
                // is found regardless of case.
                String sNewExclude = this.txbNewExclusion.Text.ToLower();
                
                // check if the entry exists already
                string sConfFile = Program.gsConfExcludedSites;
                foreach (String[] asExcludedSite in lib_Config.ReadConfig(sConfFile, Program.gnConfMinColExcludedSites, Program.gcConfigSeparator))
                {
                    if (asExcludedSite[0].ToLower() == sNewExclude)
                    {
                        MessageBox.Show(lib_Config.GetLocaleString("errExcludeUrlAlreadyInMsg"), lib_Config.GetLocaleString("errNoModificationSaved"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                
                // create new line in config file
                String sNewConfigLine = sNewExclude;
                if (this.cbxMatchMode.SelectedIndex > 0)
                {
                    sNewConfigLine += "|" + this.cbxMatchMode.SelectedIndex;
                }

                // add new line
                string sTempFile = sConfFile + ".temp";
                // The line is appended to a copy that then replaces the original, so the original
                // is still in place if the copy or the append throws.
                System.IO.File.Copy(sConfFile, sTempFile, true);
                System.IO.StreamWriter fConfFileNew = new System.IO.StreamWriter(sTempFile, true, Encoding.UTF8);
                fConfFileNew.WriteLine(sNewConfigLine);
                fConfFileNew.Close();

                // remove config file and rename new
                System.IO.File.Delete(sConfFile);
                System.IO.File.Move(sTempFile, sConfFile);

                Close();
            }
            catch (Exception excp)
            {
                Program.ExceptionMessage(excp);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }



    }
}
