using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TaiRox.AccpacAPI;
using XQScheduler.Properties;

namespace XQScheduler
{
    public class AboutBox : Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupProduct;
        private Label labelSystemManagerVersion;
        private TextBox textSystemManagerVersion;
        private Label labelClientID;
        private Label labelCompany;
        private TextBox textClientID;
        private TextBox textCompany;
        private Label labelCopyright;
        private LinkLabel linkCompany;
        private LinkLabel linkProduct;
        private Label labelVersion;
        private PictureBox pictureBox1;
        private Button btnOK;
        private Label labelScreenName;

        public AboutBox(string screenName)
        {
            InitializeComponent();
            Text = String.Format("About {0}", Helper.AssemblyProduct);
            groupProduct.Text = Helper.AssemblyProduct;
            linkProduct.Text = Helper.AssemblyProduct;
            labelVersion.Text = Helper.BuildNumber;
            labelScreenName.Text = screenName;
            labelCopyright.Text = Helper.AssemblyCopyright;

            // When IsInstalled is false the three text boxes keep their empty designer text.
            AccpacConfig config = AccpacConfig.GetInstance();
            if (config.IsInstalled)
            {
                textSystemManagerVersion.Text = config.GetVersionString("ENG");
                textCompany.Text = config.ClientName;
                textClientID.Text = config.ClientID;
            }
        }

        #region Event Handlers

        /// <summary>
        /// btnOK is also the form's CancelButton, so pressing Escape ends the dialog the same way a
        /// click does.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void linkProduct_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Passing a URL to Process.Start lets the shell open it with the default handler.
            System.Diagnostics.Process.Start(Resources.URL_PRODUCT);
        }

        private void linkCompany_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Resources.URL_TAIROX);
        }

        #endregion

        #region Disposable Form

        /// <summary>
        /// The designer components are disposed only on an explicit Dispose call, not during
        /// finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.groupProduct = new GroupBox();
            this.labelScreenName = new Label();
            this.labelSystemManagerVersion = new Label();
            this.textSystemManagerVersion = new TextBox();
            this.labelClientID = new Label();
            this.labelCompany = new Label();
            this.textClientID = new TextBox();
            this.textCompany = new TextBox();
            this.labelCopyright = new Label();
            this.linkCompany = new LinkLabel();
            this.linkProduct = new LinkLabel();
            this.labelVersion = new Label();
            this.pictureBox1 = new PictureBox();
            this.btnOK = new Button();
            this.groupProduct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupProduct
            // 
            this.groupProduct.Controls.Add(this.labelScreenName);
            this.groupProduct.Controls.Add(this.labelSystemManagerVersion);
            this.groupProduct.Controls.Add(this.textSystemManagerVersion);
            this.groupProduct.Controls.Add(this.labelClientID);
            this.groupProduct.Controls.Add(this.labelCompany);
            this.groupProduct.Controls.Add(this.textClientID);
            this.groupProduct.Controls.Add(this.textCompany);
            this.groupProduct.Controls.Add(this.labelCopyright);
            this.groupProduct.Controls.Add(this.linkCompany);
            this.groupProduct.Controls.Add(this.linkProduct);
            this.groupProduct.Controls.Add(this.labelVersion);
            this.groupProduct.Controls.Add(this.pictureBox1);
            this.groupProduct.Location = new Point(12, 12);
            this.groupProduct.Name = "groupProduct";
            this.groupProduct.Size = new Size(734, 205);
            this.groupProduct.TabIndex = 1;
            this.groupProduct.TabStop = false;
            this.groupProduct.Text = "xProduct";
            // 
            // labelScreenName
            // 
            this.labelScreenName.AutoSize = true;
            this.labelScreenName.Location = new Point(125, 38);
            this.labelScreenName.Name = "labelScreenName";
            this.labelScreenName.Size = new Size(46, 13);
            this.labelScreenName.TabIndex = 10;
            this.labelScreenName.Text = "xScreen";
            this.labelScreenName.UseMnemonic = false;
            // 
            // labelSystemManagerVersion
            // 
            this.labelSystemManagerVersion.AutoSize = true;
            this.labelSystemManagerVersion.Location = new Point(125, 123);
            this.labelSystemManagerVersion.Name = "labelSystemManagerVersion";
            this.labelSystemManagerVersion.Size = new Size(124, 13);
            this.labelSystemManagerVersion.TabIndex = 4;
            this.labelSystemManagerVersion.Text = "System Manager Version";
            // 
            // textSystemManagerVersion
            // 
            this.textSystemManagerVersion.BackColor = SystemColors.Control;
            this.textSystemManagerVersion.Location = new Point(255, 120);
            this.textSystemManagerVersion.MaxLength = 60;
            this.textSystemManagerVersion.Name = "textSystemManagerVersion";
            this.textSystemManagerVersion.Size = new Size(471, 20);
            this.textSystemManagerVersion.TabIndex = 5;
            // 
            // labelClientID
            // 
            this.labelClientID.AutoSize = true;
            this.labelClientID.Location = new Point(125, 174);
            this.labelClientID.Name = "labelClientID";
            this.labelClientID.Size = new Size(47, 13);
            this.labelClientID.TabIndex = 8;
            this.labelClientID.Text = "Client ID";
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new Point(125, 148);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new Size(51, 13);
            this.labelCompany.TabIndex = 6;
            this.labelCompany.Text = "Company";
            // 
            // textClientID
            // 
            this.textClientID.Location = new Point(255, 171);
            this.textClientID.MaxLength = 60;
            this.textClientID.Name = "textClientID";
            this.textClientID.ReadOnly = true;
            this.textClientID.Size = new Size(471, 20);
            this.textClientID.TabIndex = 9;
            this.textClientID.TabStop = false;
            // 
            // textCompany
            // 
            this.textCompany.BackColor = SystemColors.Control;
            this.textCompany.Location = new Point(255, 145);
            this.textCompany.MaxLength = 60;
            this.textCompany.Name = "textCompany";
            this.textCompany.Size = new Size(471, 20);
            this.textCompany.TabIndex = 7;
            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new Point(125, 98);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new Size(243, 13);
            this.labelCopyright.TabIndex = 3;
            this.labelCopyright.Text = "x© Fabrikam Software Inc.";
            // 
            // linkCompany
            // 
            this.linkCompany.AutoSize = true;
            this.linkCompany.Location = new Point(125, 78);
            this.linkCompany.Name = "linkCompany";
            this.linkCompany.Size = new Size(100, 13);
            this.linkCompany.TabIndex = 2;
            this.linkCompany.TabStop = true;
            this.linkCompany.Text = "Fabrikam Home Page";
            this.linkCompany.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkCompany_LinkClicked);
            // 
            // linkProduct
            // 
            this.linkProduct.AutoSize = true;
            this.linkProduct.Location = new Point(125, 58);
            this.linkProduct.Name = "linkProduct";
            this.linkProduct.Size = new Size(77, 13);
            this.linkProduct.TabIndex = 1;
            this.linkProduct.TabStop = true;
            this.linkProduct.Text = "xProduct Page";
            this.linkProduct.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkProduct_LinkClicked);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(125, 19);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(35, 13);
            this.labelVersion.TabIndex = 0;
            this.labelVersion.Text = "xBuild";
            this.labelVersion.UseMnemonic = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(6, 19);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(113, 113);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.Cancel;
            this.btnOK.Location = new Point(682, 227);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(64, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // AboutBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(755, 260);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupProduct);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.Padding = new Padding(9);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "xAbout Fabrikam CRM";
            this.groupProduct.ResumeLayout(false);
            this.groupProduct.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
