using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using EtiVo.Service.Addin;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Asks for the name and the type of a new video source. The types offered are the classes of
	/// this assembly that carry a VideoSourceInfoAttribute.
	/// </summary>
	internal class AddNewSourceForm : System.Windows.Forms.Form
	{
		private const string NameHint = "Leave the name empty to have one made up from the source's settings.";

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox nameTextbox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox typeCombo;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal AddNewSourceForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The name typed; empty means a name made up from the source's settings.
		/// </summary>
		internal string SourceName
		{
			get { return this.nameTextbox.Text.Trim(); }
		}

		/// <summary>
		/// The full name of the chosen source class, as stored in the type attribute of a source.
		/// </summary>
		internal string SourceType
		{
			get
			{
				SourceTypeItem item = this.typeCombo.SelectedItem as SourceTypeItem;
				if (item == null)
					return string.Empty;
				return item.Type.FullName;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.label1 = new System.Windows.Forms.Label();
			this.nameTextbox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.typeCombo = new System.Windows.Forms.ComboBox();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Source &name:";
			// 
			// nameTextbox
			// 
			this.nameTextbox.Location = new System.Drawing.Point(96, 8);
			this.nameTextbox.Name = "nameTextbox";
			this.nameTextbox.Size = new System.Drawing.Size(256, 20);
			this.nameTextbox.TabIndex = 1;
			this.nameTextbox.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 43);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Source &type:";
			// 
			// typeCombo
			// 
			this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeCombo.Location = new System.Drawing.Point(96, 40);
			this.typeCombo.Name = "typeCombo";
			this.typeCombo.Size = new System.Drawing.Size(256, 21);
			this.typeCombo.Sorted = true;
			this.typeCombo.TabIndex = 3;
			this.typeCombo.SelectedIndexChanged += new System.EventHandler(this.typeCombo_SelectedIndexChanged);
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Location = new System.Drawing.Point(96, 68);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(256, 44);
			this.descriptionLabel.TabIndex = 4;
			this.descriptionLabel.Text = NameHint;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Enabled = false;
			this.okButton.Location = new System.Drawing.Point(200, 120);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(280, 120);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			// 
			// AddNewSourceForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(362, 152);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.descriptionLabel);
			this.Controls.Add(this.typeCombo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nameTextbox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddNewSourceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add New Video Source";
			this.Load += new System.EventHandler(this.AddNewSourceForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void AddNewSourceForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			foreach (Type t in GetTypes(typeof(AddNewSourceForm).Assembly))
			{
				VideoSourceInfoAttribute info = (VideoSourceInfoAttribute)Attribute.GetCustomAttribute(t, typeof(VideoSourceInfoAttribute), false);
				if (info != null)
					this.typeCombo.Items.Add(new SourceTypeItem(t, info));
			}

			if (this.typeCombo.Items.Count > 0)
				this.typeCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// A class that cannot be loaded (its library missing) is left out rather than losing the
		/// whole list.
		/// </summary>
		private static Type[] GetTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				ArrayList list = new ArrayList();
				foreach (Type t in ex.Types)
				{
					if (t != null)
						list.Add(t);
				}
				return (Type[])list.ToArray(typeof(Type));
			}
		}

		private void typeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SourceTypeItem item = this.typeCombo.SelectedItem as SourceTypeItem;
			this.okButton.Enabled = item != null;
			if (item != null && !Utils.IsNullOrEmpty(item.Info.Description))
				this.descriptionLabel.Text = item.Info.Description;
			else
				this.descriptionLabel.Text = NameHint;
		}

		/// <summary>
		/// An entry of the type list, shown by its short name.
		/// </summary>
		private class SourceTypeItem
		{
			internal Type Type;
			internal VideoSourceInfoAttribute Info;

			internal SourceTypeItem(Type type, VideoSourceInfoAttribute info)
			{
				Type = type;
				Info = info;
			}

			public override string ToString()
			{
				if (Utils.IsNullOrEmpty(Info.ShortName))
					return Type.FullName;
				return Info.ShortName;
			}
		}
	}
}
