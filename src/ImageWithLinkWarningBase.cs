/*
 * Modal warning dialog that shows an image, a message and a link label, and opens a URL through
 * the shell when the link is clicked. Show stores the title, text, link text, URL and image, makes
 * the parent the owner, centers on it and blocks in ShowDialog. The shorter overload uses the
 * branding title and reuses the URL as the link text. Whenever the link label resizes, it is
 * re-centered in its panel and the link icon is moved to sit just left of it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace IXMENEX
{
	/// <summary>
	/// Warning dialog showing an image, a message and a web link.
	/// </summary>
	public class ImageWithLinkWarningBase : MyMasterForm
	{
		private IContainer components;
		private PictureBox pictureBox;
		private Button OkayButton;
		private SplitContainer splitContainer1;
		private Label WindowText;
		private LinkLabel WindowLink;
		private String url;
		private PictureBox LinkPicture;
		/// <summary>
		/// Pixel gap used twice: the link is shifted right by it, and the icon is placed this far
		/// left of the link.
		/// </summary>
		public const int LINK_IMAGE_OFFSET = 15;

		public ImageWithLinkWarningBase()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so it replaces the designer's title.
			this.Text = Branding.Instance.GetCompanyName + " " + Branding.Instance.GetProductShort;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.OkayButton = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.LinkPicture = new System.Windows.Forms.PictureBox();
			this.WindowLink = new System.Windows.Forms.LinkLabel();
			this.WindowText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LinkPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox.Location = new System.Drawing.Point(2, 3);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(101, 97);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			// 
			// OkayButton
			// 
			this.OkayButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.OkayButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.OkayButton.Location = new System.Drawing.Point(47, 127);
			this.OkayButton.Name = "OkayButton";
			this.OkayButton.Size = new System.Drawing.Size(116, 23);
			this.OkayButton.TabIndex = 1;
			this.OkayButton.Text = "OK";
			this.OkayButton.UseVisualStyleBackColor = true;
			this.OkayButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OkayButton_MouseUp);
			// 
			// splitContainer1
			// 
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(12, 11);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.pictureBox);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.LinkPicture);
			this.splitContainer1.Panel2.Controls.Add(this.WindowLink);
			this.splitContainer1.Panel2.Controls.Add(this.WindowText);
			this.splitContainer1.Panel2.Controls.Add(this.OkayButton);
			this.splitContainer1.Size = new System.Drawing.Size(317, 156);
			this.splitContainer1.SplitterDistance = 105;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 7;
			// 
			// LinkPicture
			// 
			this.LinkPicture.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LinkPicture.Image = global::IXMENEX.Properties.Resources.external_link_ico;
			this.LinkPicture.Location = new System.Drawing.Point(78, 102);
			this.LinkPicture.Name = "LinkPicture";
			this.LinkPicture.Size = new System.Drawing.Size(10, 10);
			this.LinkPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.LinkPicture.TabIndex = 8;
			this.LinkPicture.TabStop = false;
			// 
			// WindowLink
			// 
			this.WindowLink.AutoSize = true;
			this.WindowLink.Location = new System.Drawing.Point(94, 100);
			this.WindowLink.Name = "WindowLink";
			this.WindowLink.Size = new System.Drawing.Size(23, 13);
			this.WindowLink.TabIndex = 7;
			this.WindowLink.TabStop = true;
			this.WindowLink.Text = "link";
			this.WindowLink.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.WindowLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WindowLink_LinkClicked);
			this.WindowLink.SizeChanged += new System.EventHandler(this.WindowLink_SizeChanged);
			// 
			// WindowText
			// 
			this.WindowText.Location = new System.Drawing.Point(8, 0);
			this.WindowText.Name = "WindowText";
			this.WindowText.Size = new System.Drawing.Size(198, 98);
			this.WindowText.TabIndex = 6;
			this.WindowText.Text = "window text";
			// 
			// ImageWithLinkWarningBase
			// 
			this.AcceptButton = this.OkayButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.OkayButton;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(341, 167);
			this.Controls.Add(this.splitContainer1);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageWithLinkWarningBase";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "ImageWithLinkWarningBase";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.LinkPicture)).EndInit();
			this.ResumeLayout(false);

		}

        private void OkayButton_MouseUp(object sender, MouseEventArgs e)
        {
			this.Hide();

        }
		#endregion


		private void WindowLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			navigateToWebPage();
		}

		public void Show(Form parent, String title, String text, String link, 
			String url, Image image)
		{
			this.Text = title;
			setWindowText(text);
			setWindowLinkText(link);
			setWindowLinkURL(url);
			setWindowImage(image);
			// Owner must be set before CenterToParent, which centers on it.
			Owner = parent;
			CenterToParent();
			this.ShowDialog();
		}

		public void Show(Form parent, String text, String url, Image image)
        {
			// The URL doubles as the visible link text.
			Show(parent, Branding.Instance.GetCompanyName + " " + Branding.Instance.GetProductShort,  text, url, url, image);
        }

		private void setWindowText(String text)
		{
			WindowText.Text = text;
		}

		private void setWindowLinkText(String link)
		{
			WindowLink.Text = link;
		}

		private void setWindowLinkURL(String url)
		{
			this.url = url;
		}

		private void setWindowImage(Image image)
		{
			pictureBox.Image = image;
		}

		private void navigateToWebPage()
		{
			try
			{
				Process browserProcess = new Process();
				// Shell execute hands the URL to the system's default handler; any exception from
				// starting it is swallowed.
				browserProcess.StartInfo.UseShellExecute = true;
				browserProcess.StartInfo.FileName = url;
				browserProcess.Start();
			}
			catch (Exception)
			{
			}
		}

		private void WindowLink_SizeChanged(object sender, EventArgs e)
		{
			// Integer halves, e.g. panel width 211 and link width 23 give X = 105 - 11 + 15 = 109,
			// icon at 94.
			int parentCenter = WindowLink.Parent.Bounds.Width/2;
			int currentCenter = WindowLink.Bounds.Width/2;
			WindowLink.SetBounds(parentCenter - currentCenter + LINK_IMAGE_OFFSET, WindowLink.Bounds.Y, WindowLink.Bounds.Width, WindowLink.Bounds.Height);
			LinkPicture.SetBounds(WindowLink.Location.X - LINK_IMAGE_OFFSET, LinkPicture.Location.Y, LinkPicture.Width, LinkPicture.Height);
		}
	}
}
