/*
 * A borderless, maximized splash form showing a picture and text labels, which lays itself out to
 * the window size whenever that size changes and brings itself to the front when loaded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenriLix
{
	public class SplashScreenForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private PictureBox BadgerCtr;
        private Label WordLabel1;
        private Label WordLabel2;
        private Label DefLabel1;
        private Label DefLabel2;
        private Label NameLabel;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreenForm));
            this.BadgerCtr = new System.Windows.Forms.PictureBox();
            this.WordLabel1 = new System.Windows.Forms.Label();
            this.WordLabel2 = new System.Windows.Forms.Label();
            this.DefLabel1 = new System.Windows.Forms.Label();
            this.DefLabel2 = new System.Windows.Forms.Label();
            this.NameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BadgerCtr
            // 
            this.BadgerCtr.Image = ((System.Drawing.Image)(resources.GetObject("BadgerCtr.Image")));
            this.BadgerCtr.Location = new System.Drawing.Point(18, 3);
            this.BadgerCtr.Name = "BadgerCtr";
            this.BadgerCtr.Size = new System.Drawing.Size(208, 142);
            this.BadgerCtr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // WordLabel1
            // 
            this.WordLabel1.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold);
            this.WordLabel1.Location = new System.Drawing.Point(3, 158);
            this.WordLabel1.Name = "WordLabel1";
            this.WordLabel1.Size = new System.Drawing.Size(65, 20);
            this.WordLabel1.Text = "Grok:";
            this.WordLabel1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // WordLabel2
            // 
            this.WordLabel2.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold);
            this.WordLabel2.Location = new System.Drawing.Point(3, 210);
            this.WordLabel2.Name = "WordLabel2";
            this.WordLabel2.Size = new System.Drawing.Size(65, 20);
            this.WordLabel2.Text = "Badger:";
            this.WordLabel2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // DefLabel1
            // 
            this.DefLabel1.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular);
            this.DefLabel1.Location = new System.Drawing.Point(74, 158);
            this.DefLabel1.Name = "DefLabel1";
            this.DefLabel1.Size = new System.Drawing.Size(166, 42);
            this.DefLabel1.Text = "A martian word meaning \"to understand\"";
            // 
            // DefLabel2
            // 
            this.DefLabel2.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular);
            this.DefLabel2.Location = new System.Drawing.Point(74, 210);
            this.DefLabel2.Name = "DefLabel2";
            this.DefLabel2.Size = new System.Drawing.Size(166, 52);
            this.DefLabel2.Text = "A smart, furry animal that makes a great mascot";
            // 
            // NameLabel
            // 
            this.NameLabel.Font = new System.Drawing.Font("Courier New", 14F, System.Drawing.FontStyle.Regular);
            this.NameLabel.Location = new System.Drawing.Point(0, 274);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(240, 31);
            this.NameLabel.Text = "RenriLix!";
            this.NameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SplashScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.WordLabel2);
            this.Controls.Add(this.DefLabel2);
            this.Controls.Add(this.DefLabel1);
            this.Controls.Add(this.WordLabel1);
            this.Controls.Add(this.BadgerCtr);
            this.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "SplashScreenForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Resize += new System.EventHandler(this.SplashScreenForm_Resize);
            this.Load += new System.EventHandler(this.SplashScreenForm_Load);
            this.ResumeLayout(false);

        }
		#endregion

		public SplashScreenForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Centers the picture horizontally and gives the two definition labels and the name label
        /// equal thirds of the height below WordLabel1, stacked and stretched to the right edge.
        /// For a 240 by 320 client, the picture's left is (240 - 208) / 2 = 16 and each band is
        /// (320 - 158) / 3 = 54, so the second pair starts at 212 and the name at 266.
        /// </summary>
        private void SplashScreenForm_Resize(object sender, EventArgs e)
        {
            // first the image
            var ClientWidth = ClientSize.Width;
            var ClientHeight = ClientSize.Height;
            BadgerCtr.Left = (ClientWidth - BadgerCtr.Width) / 2;

            // also move the text
            int LabelHeight = (ClientHeight - WordLabel1.Top) / 3;
            var LabelWidth = ClientSize.Width - DefLabel1.Left;
            DefLabel1.Height = LabelHeight;
            DefLabel2.Height = LabelHeight;
            NameLabel.Height = LabelHeight;
            WordLabel2.Top = DefLabel1.Bottom;
            DefLabel2.Top = WordLabel2.Top;
            DefLabel1.Width = LabelWidth;
            DefLabel2.Width = LabelWidth;
            NameLabel.Top = DefLabel2.Bottom;
            NameLabel.Left = 0;
            NameLabel.Width = ClientSize.Width;
        }

        private void SplashScreenForm_Load(object sender, EventArgs e)
        {
            // Showing and raising the form here brings it in front of other windows while Main
            // pumps messages.
            this.Show();
            this.BringToFront();
        }
	}
}
