/*
 * Two user controls that turn a FieldMappings list into editable rows, one label and one text box
 * per mapping. The text box Tag holds its FieldMapping, and every edit is written into that
 * mapping's TableField. Validate scans all pairs for two mappings that share a non-empty table
 * field. MappingTextBox puts each label to the left of its box on rows 25 pixels apart.
 * MappingTextLabelUpBox puts each label above its box on rows 36 pixels apart. Open must run
 * before Validate or any edit, because both use the stored fieldMappings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace Common
{
	/// <summary>
	/// Summary description for MappingTextBox.
	/// </summary>
	public class MappingTextBox : System.Windows.Forms.UserControl
	{
		private FieldMappings fieldMappings;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MappingTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScroll = true;
			this.Name = "MappingTextBox";
			this.Size = new System.Drawing.Size(440, 288);
		}
		#endregion

		public void Open(FieldMappings fieldMappings)
		{
			this.fieldMappings = fieldMappings;

			// Clearing first stops a second Open from stacking new rows over the old ones.
			Controls.Clear();
			for(int i = 0; i < this.fieldMappings.Count; i++)
				Controls.AddRange(GetItem(i, this.fieldMappings[i].Name));
		}

		public Control[] GetItem(int i, string FieldTable)
		{
			Label			labelName	 = new Label();
			TextBox			textBox		 = new TextBox();
			
			// labelName
			labelName.AutoSize = true;
			// Each row moves down 25 pixels. For i = 2 the label sits at y 62 and the box at y 60,
			// which roughly centres the text beside the box.
			labelName.Location = new System.Drawing.Point(14, 12 + 25 * i);
			labelName.Name = "label" + FieldTable;
			labelName.Size = new System.Drawing.Size(100, 24);
			labelName.TabIndex = 0;
			labelName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			labelName.Text = FieldTable;
			// textBox
			textBox.Location = new System.Drawing.Point(128, 10 + 25 * i);
			textBox.Name = FieldTable;
			textBox.Size = new System.Drawing.Size(121, 21);
			textBox.TabIndex = 1;
			textBox.TextChanged += new System.EventHandler(textBox_TextChanged);
			
			// The Tag must be set before the Text, because the TextChanged handler is already
			// attached and assigning Text fires it. That call then writes the same value back into
			// the mapping, not into a null Tag.
			textBox.Tag = fieldMappings[i];
			textBox.Text = fieldMappings[i].TableField;

			Control[] controls = new Control[2] {labelName, textBox};
			return controls;
		}


		/// <summary>
		/// Returns true when it finds a clash, not when the mapping is valid. For example,
		/// A="email", B="phone", C="email" returns true at i=0, j=2. Null or empty table fields
		/// never clash, so many unmapped fields still give false.
		/// </summary>
		public bool Validate()
		{
			// i - selected field
			for(int i=0; i<fieldMappings.Count; i++)
			{
				string selectedField = fieldMappings[i].TableField;
				
				// j - another field
				for(int j=0; j<fieldMappings.Count; j++)
				{
					string anotherField = fieldMappings[j].TableField;
					
					// different fields & same value
                    if(i!=j && selectedField==anotherField && selectedField!=null && selectedField.Length>0 && anotherField!=null && anotherField.Length>0)
						return true;
				}
			}
			return false;
		}

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				TextBox textBox = (TextBox)sender;
				FieldMapping fieldMapping = (FieldMapping)textBox.Tag;
				// Each keystroke updates the mapping at once. A failed cast or a null Tag is shown
				// through ExMgr instead of thrown.
				fieldMapping.TableField = textBox.Text;
			}
			catch(Exception ex)
			{
				ExMgr.Alert(ex);
			}
		}
	}


	/// <summary>
	/// Same behaviour as MappingTextBox, with each label stacked above its text box.
	/// </summary>
	public class MappingTextLabelUpBox : System.Windows.Forms.UserControl
	{
		private FieldMappings fieldMappings;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MappingTextLabelUpBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScroll = true;
			this.Name = "MappingTextBox";
			this.Size = new System.Drawing.Size(440, 288);
		}
		#endregion

		public void Open(FieldMappings fieldMappings)
		{
			this.fieldMappings = fieldMappings;

			Controls.Clear();
			for(int i = 0; i < this.fieldMappings.Count; i++)
			{
				Control[] controls = GetItem(i, this.fieldMappings[i].Name);
				Controls.AddRange(controls);
                // With a 36-pixel step, a label at y 3+36i sits just above its box at y 16+36i, so
                // the label can overlap the box. Sending the label back keeps the box drawn on top
                // and clickable.
                controls[0].SendToBack();
			}
		}

		public Control[] GetItem(int i, string FieldTable)
		{
			Label			labelName	 = new Label();
			TextBox			textBox		 = new TextBox();
			
			// labelName
			labelName.AutoSize = true;
			labelName.Location = new System.Drawing.Point(13, 3 + 36 * i);
			labelName.Name = "label" + FieldTable;
			labelName.Size = new System.Drawing.Size(100, 24);
			labelName.TabIndex = 0;
			labelName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			labelName.Text = FieldTable;
			// textBox
			textBox.Location = new System.Drawing.Point(14, 16 + 36 * i);
			textBox.Name = FieldTable;
			textBox.Size = new System.Drawing.Size(121, 21);
			textBox.TabIndex = 1;
			textBox.TextChanged += new System.EventHandler(textBox_TextChanged);
			
			textBox.Tag = fieldMappings[i];
			textBox.Text = fieldMappings[i].TableField;

			Control[] controls = new Control[2] {labelName, textBox};
			return controls;
		}


		/// <summary>
		/// Same pairwise duplicate check as MappingTextBox.Validate.
		/// </summary>
		public bool Validate()
		{
			// i - selected field
			for(int i=0; i<fieldMappings.Count; i++)
			{
				string selectedField = fieldMappings[i].TableField;
				
				// j - another field
				for(int j=0; j<fieldMappings.Count; j++)
				{
					string anotherField = fieldMappings[j].TableField;
					
					// different fields & same value
                    if(i!=j && selectedField==anotherField && selectedField!=null && selectedField.Length>0 && anotherField!=null && anotherField.Length>0)
						return true;
				}
			}
			return false;
		}

		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				TextBox textBox = (TextBox)sender;
				FieldMapping fieldMapping = (FieldMapping)textBox.Tag;
				fieldMapping.TableField = textBox.Text;
			}
			catch(Exception ex)
			{
				ExMgr.Alert(ex);
			}
		}
	}
}
