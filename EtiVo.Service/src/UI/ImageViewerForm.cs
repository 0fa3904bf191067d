using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Shows a set of image files (the preview images of a format test): the list of files, and
	/// the one chosen.
	/// </summary>
	internal class ImageViewerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox imageList;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label sizeLabel;
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal ImageViewerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Adds an image file to the list; the first one added is shown.
		/// </summary>
		internal void AddImage(string path)
		{
			this.imageList.Items.Add(new ImageItem(path));
			if (this.imageList.SelectedIndex < 0)
				this.imageList.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				SetImage(null);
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
			this.imageList = new System.Windows.Forms.ListBox();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.sizeLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.Location = new System.Drawing.Point(8, 8);
			this.imageList.Name = "imageList";
			this.imageList.Size = new System.Drawing.Size(160, 316);
			this.imageList.TabIndex = 0;
			this.imageList.SelectedIndexChanged += new System.EventHandler(this.imageList_SelectedIndexChanged);
			// 
			// pictureBox
			// 
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox.Location = new System.Drawing.Point(176, 8);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(424, 318);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			// 
			// sizeLabel
			// 
			this.sizeLabel.Location = new System.Drawing.Point(176, 336);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new System.Drawing.Size(336, 16);
			this.sizeLabel.TabIndex = 2;
			this.sizeLabel.Text = "";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(528, 332);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			// 
			// ImageViewerForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(608, 362);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.sizeLabel);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.imageList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageViewerForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Generated Images";
			this.Load += new System.EventHandler(this.ImageViewerForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ImageViewerForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);
			this.Text = string.Format("Generated Images ({0})", this.imageList.Items.Count);
		}

		/// <summary>
		/// The file is read into memory, so it is not kept open (or locked) while shown. A file
		/// that is not an image shows nothing and says why.
		/// </summary>
		private void imageList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ImageItem item = this.imageList.SelectedItem as ImageItem;
			if (item == null)
			{
				SetImage(null);
				this.sizeLabel.Text = "";
				return;
			}

			try
			{
				MemoryStream ms = new MemoryStream(File.ReadAllBytes(item.Path));
				Image img = Image.FromStream(ms);
				SetImage(img);
				this.sizeLabel.Text = string.Format("{0} x {1}", img.Width, img.Height);
			}
			catch (Exception ex)
			{
				SetImage(null);
				this.sizeLabel.Text = "Cannot show " + item.Path + ": " + ex.Message;
			}
		}

		private void SetImage(Image img)
		{
			Image old = this.pictureBox.Image;
			this.pictureBox.Image = img;
			if (old != null)
				old.Dispose();
		}

		/// <summary>
		/// An entry of the list, shown by its file name.
		/// </summary>
		private class ImageItem
		{
			internal string Path;

			internal ImageItem(string path)
			{
				Path = path;
			}

			public override string ToString()
			{
				return System.IO.Path.GetFileName(Path);
			}
		}
	}
}
