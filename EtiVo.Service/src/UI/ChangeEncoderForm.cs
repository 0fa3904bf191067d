using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EtiVo.Service.Addin;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Asks for the encoder class to use, written "Namespace.Class" for a class of EtiVo or
	/// "Namespace.Class, Library.dll" for a class of an add-in library in the Addins directory. The
	/// encoders found in both places are offered; any other name can be typed.
	/// </summary>
	internal class ChangeEncoderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox classNameCombo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal ChangeEncoderForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The encoder class, "Type" or "Type, Assembly.dll".
		/// </summary>
		internal string ClassName
		{
			get { return this.classNameCombo.Text.Trim(); }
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
			this.classNameCombo = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(392, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Encoder class:";
			// 
			// classNameCombo
			// 
			this.classNameCombo.Location = new System.Drawing.Point(8, 24);
			this.classNameCombo.Name = "classNameCombo";
			this.classNameCombo.Size = new System.Drawing.Size(392, 21);
			this.classNameCombo.Sorted = true;
			this.classNameCombo.TabIndex = 1;
			this.classNameCombo.TextChanged += new System.EventHandler(this.classNameCombo_TextChanged);
			this.classNameCombo.SelectedIndexChanged += new System.EventHandler(this.classNameCombo_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(392, 30);
			this.label2.TabIndex = 2;
			this.label2.Text = "Write Namespace.Class for an encoder of EtiVo, or Namespace.Class, Library.dll for an encoder of an add-in in the Addins directory.";
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Location = new System.Drawing.Point(8, 88);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(392, 30);
			this.descriptionLabel.TabIndex = 3;
			this.descriptionLabel.Text = "";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Enabled = false;
			this.okButton.Location = new System.Drawing.Point(248, 128);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 24);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(328, 128);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 24);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// ChangeEncoderForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(410, 160);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.descriptionLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.classNameCombo);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeEncoderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Change Encoding Method";
			this.Load += new System.EventHandler(this.ChangeEncoderForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ChangeEncoderForm_Load(object sender, System.EventArgs e)
		{
			Utils.TurnFlat(this);

			AddEncoders(typeof(ChangeEncoderForm).Assembly, null);

			// An add-in library that cannot be read is left out.
			try
			{
				if (Directory.Exists(Config.EtiVoAddinDirectory))
				{
					foreach (string file in Directory.GetFiles(Config.EtiVoAddinDirectory, "*.dll"))
					{
						try
						{
							AddEncoders(Assembly.LoadFrom(file), Path.GetFileName(file));
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Lists the classes of the assembly that derive from Encoder and can be created. The entry
		/// carries the assembly's file name unless the class is EtiVo's own.
		/// </summary>
		private void AddEncoders(Assembly a, string fileName)
		{
			Type[] types;
			try
			{
				types = a.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types;
			}

			foreach (Type t in types)
			{
				if (t == null || t.IsAbstract || !t.IsSubclassOf(typeof(Encoder)))
					continue;

				string name = t.FullName;
				if (fileName != null)
					name += ", " + fileName;
				EncoderInfoAttribute info = (EncoderInfoAttribute)Attribute.GetCustomAttribute(t, typeof(EncoderInfoAttribute), true);
				this.classNameCombo.Items.Add(new EncoderItem(name, info));
			}
		}

		private void classNameCombo_TextChanged(object sender, System.EventArgs e)
		{
			this.okButton.Enabled = !Utils.IsNullOrEmpty(this.ClassName);

			EncoderItem item = this.classNameCombo.SelectedItem as EncoderItem;
			string description = string.Empty;
			if (item != null && item.ClassName == this.ClassName && item.Info != null)
			{
				description = item.Info.ShortName;
				if (!Utils.IsNullOrEmpty(item.Info.Description))
					description += ": " + item.Info.Description;
			}
			this.descriptionLabel.Text = description;
		}

		/// <summary>
		/// An entry of the list, shown (and taken, when chosen) by its class name.
		/// </summary>
		private class EncoderItem
		{
			internal string ClassName;
			internal EncoderInfoAttribute Info;

			internal EncoderItem(string className, EncoderInfoAttribute info)
			{
				ClassName = className;
				Info = info;
			}

			public override string ToString()
			{
				return ClassName;
			}
		}
	}
}
