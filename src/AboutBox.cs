using System;
using System.Windows.Forms;

namespace RenriLix
{
    partial class AboutBox : Form
    {
        /// <summary>
        /// Read on every RefreshData and passed on to the registration dialog; only the workspace
        /// constructor sets it.
        /// </summary>
        private readonly RenriLix.Data.AppWorkspace Workspace;

        public AboutBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds every label from scratch, so it can run again after registering without
        /// suffixes piling up: the product label is reset to the product name before a status
        /// suffix is appended. A status outside the three cases leaves the link as it was.
        /// </summary>
        private void RefreshData()
        {
            this.Text = String.Format("About {0}", AssemblyTitle);
            labelProductName.Text = AssemblyProduct;
            switch (Workspace.RegistrationStatus)
            {
                case RenriLix.Data.RegistrationStatusEnum.Unregistered:
                    labelProductName.Text += " - Unregistered";
                    RegistrationLink.Enabled = true;
                    RegistrationLink.Text = 
                        String.Format("Click here to register ({0} days left)",
                        Workspace.EvaluationDaysLeft);
                    break;
                // Reader keeps the link enabled but leaves its text as the designer or an earlier
                // call set it.
                case RenriLix.Data.RegistrationStatusEnum.Reader:
                    RegistrationLink.Enabled = true;
                    labelProductName.Text += " Reader";
                    break;
                // Once registered the link is disabled, so it can no longer open the registration
                // dialog.
                case RenriLix.Data.RegistrationStatusEnum.Registered:
                    RegistrationLink.Enabled = false;
                    RegistrationLink.Text = "Product is registered";
                    break;
            }
            labelVersion.Text = String.Format("Version {0}", AssemblyVersion);
            labelCopyright.Text = AssemblyCopyright;
            labelCompanyName.Text = AssemblyCompany;
        }

        public AboutBox(RenriLix.Data.AppWorkspace Workspace)
            : this()
        {
            this.Workspace = Workspace;
            RefreshData();
        }

        #region Assembly Attribute Accessors

        /// <summary>
        /// Falls back to four dashes when the assembly has no title attribute or its title is
        /// empty; only the first attribute found is used.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return "----";
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// RefreshData does not read this one; it returns an empty string when the attribute is
        /// absent.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        /// <summary>
        /// Centres the logo horizontally in the client area; with the designer sizes, (240 - 212) /
        /// 2 = 14, which matches its designer position, while a wider or narrower client area moves
        /// it to match.
        /// </summary>
        private void AboutBox_Load(object sender, EventArgs e)
        {
            LogoCtr.Left = (ClientSize.Width - LogoCtr.Width) / 2;
        }

        private void AboutBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// The dialog is modal, so RefreshData runs only after it has closed and reads whatever
        /// status it left behind.
        /// </summary>
        private void RegistrationLink_LinkClicked(object sender, EventArgs e)
        {
            RegistrationDlg dlg = new RenriLix.RegistrationDlg(Workspace);
            dlg.ShowDialog();

            RefreshData();
        }
    }
}
