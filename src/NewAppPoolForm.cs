/*
 * Asks for a pool name, rejects a blank one or one already in the AppPoolList it was given, and
 * has IISManager.CreateAppPool create the pool on AppInfo.ServerName. Only when that succeeds does
 * the name go into ListOfSelectedAppPoolNames and the dialog close with DialogResult.OK. On any
 * refusal or failure a message box shows and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValviRix
{
    /// <summary>
    /// The New Application Pool dialog: creates a pool on the server and hands its name back to
    /// MainForm, which selects it.
    /// </summary>
    public class NewAppPoolForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelAppPoolName;
        private System.Windows.Forms.TextBox txtAppPoolName;
        private System.Windows.Forms.Button ButtonOK;
        private System.Windows.Forms.Button ButtonCancel;

        /// <summary>
        /// Empty unless OK succeeded; it then holds the new pool's name.
        /// </summary>
        public List<string> ListOfSelectedAppPoolNames = new List<string>();

        /// <summary>
        /// The pools known when the dialog opened, read only by the name check.
        /// IISManager.CreateAppPool checks the server again and throws for a name that already
        /// exists there.
        /// </summary>
        private AppPoolList ListOfAppPools;

        public NewAppPoolForm(AppPoolList listOfAppPools)
        {
            InitializeComponent();

            this.ListOfAppPools = listOfAppPools;
            this.txtAppPoolName.Text = AppInfo.DefaultPoolName;
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // Trimmed, so "  Pool " is checked and created as "Pool".
            string strName = txtAppPoolName.Text.Trim();

            if (strName == "")
            {
                MessageBox.Show(this, "Please enter the name of the new application pool.", "Xcentrisity ZENTAVIO 12 Configuration");
                txtAppPoolName.Focus();
                return;
            }

            // IIS pool names ignore case
            foreach (AppPool pool in this.ListOfAppPools.Values)
            {
                if (String.Compare(pool.RealName, strName, true) == 0)
                {
                    MessageBox.Show(this, "An application pool named \"" + pool.RealName + "\" already exists.", "Xcentrisity ZENTAVIO 12 Configuration");
                    txtAppPoolName.Focus();
                    return;
                }
            }

            try
            {
                // A 32-bit pool, unless the command line asked for a 64-bit default pool: Create
                // accepts a 64-bit pool only then.
                string strIdentity;
                IISManager.CreateAppPool(AppInfo.ServerName, strName, !AppInfo.CreateDefault64BitPool, out strIdentity);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occurred creating the application pool \"" + strName + "\": " + ex.Message, "Xcentrisity ZENTAVIO 12 Configuration");
                // Returning here keeps the dialog open with the name still entered.
                return;
            }

            // Reached only after CreateAppPool committed the pool; the identity it reports is not
            // used here.
            this.ListOfSelectedAppPoolNames.Add(strName);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelAppPoolName = new System.Windows.Forms.Label();
            this.txtAppPoolName = new System.Windows.Forms.TextBox();
            this.ButtonOK = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelAppPoolName
            // 
            this.labelAppPoolName.Location = new System.Drawing.Point(7, 9);
            this.labelAppPoolName.Name = "labelAppPoolName";
            this.labelAppPoolName.Size = new System.Drawing.Size(260, 20);
            this.labelAppPoolName.TabIndex = 0;
            this.labelAppPoolName.Text = "Name of New Application Pool:";
            this.labelAppPoolName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtAppPoolName
            // 
            this.txtAppPoolName.Location = new System.Drawing.Point(7, 33);
            this.txtAppPoolName.Name = "txtAppPoolName";
            this.txtAppPoolName.Size = new System.Drawing.Size(260, 20);
            this.txtAppPoolName.TabIndex = 1;
            // 
            // ButtonOK
            // 
            this.ButtonOK.Location = new System.Drawing.Point(119, 63);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(70, 24);
            this.ButtonOK.TabIndex = 2;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(197, 63);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(70, 24);
            this.ButtonCancel.TabIndex = 3;
            this.ButtonCancel.Text = "Cancel";
            // 
            // NewAppPoolForm
            // 
            this.AcceptButton = this.ButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(274, 95);
            this.Controls.Add(this.labelAppPoolName);
            this.Controls.Add(this.txtAppPoolName);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.ButtonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewAppPoolForm";
            this.ShowInTaskbar = false;
            this.Text = "New Application Pool";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
