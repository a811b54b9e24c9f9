/*
 * Lays out field mappings like MappingBox, but with each name above its drop-down, 40 pixels per
 * row in a scrolling control, and with no required markers. Open rebuilds the rows from the
 * mappings and column names. Each combo writes its choice back to the mapping in its Tag. Validate
 * reports whether two mappings share a column.
 */
namespace Common
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class MappingLabelUpBox : System.Windows.Forms.UserControl
	{
		private FieldMappings fieldMappings;
		private string[] TableFields;
		private System.ComponentModel.Container components = null;
		public MappingLabelUpBox()
		{
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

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

		#region Designer generated code
		private void InitializeComponent()
		{
			this.Name="MappingBox";
			this.Size=new System.Drawing.Size(440, 288);
			this.AutoScroll=true;
		}
		#endregion

		public void Open(FieldMappings fieldMappings, string[] tableFields)
		{
			this.fieldMappings=fieldMappings;
			TableFields=tableFields;
			
			// Rows are rebuilt from scratch on each Open, and no column names are matched
			// automatically here.
			Controls.Clear();
			for(int i=0;i<fieldMappings.Count;i++)
			{
				Controls.AddRange(GetItem( 
					i, fieldMappings[i].Name));
			}
		}

		public Control[] GetItem(int i, string Name)
		{
			
			Label LabelFieldName=new System.Windows.Forms.Label();
			ComboBox ComboBoxFieldName=new System.Windows.Forms.ComboBox();


			LabelFieldName.AutoSize=true;
			// The label sits 17 pixels above its combo, so row 1 puts them at y=52 and y=69.
			LabelFieldName.Location=new System.Drawing.Point(14, 12+40*i);
			LabelFieldName.Name="label"+Name;
			LabelFieldName.Size=new System.Drawing.Size(100,24); 
			LabelFieldName.TabIndex=0;
			LabelFieldName.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
			LabelFieldName.Text=Name;

			
			// Combos here always accept only listed columns.
			ComboBoxFieldName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			ComboBoxFieldName.Location=new System.Drawing.Point(14, 29+40*i);
			ComboBoxFieldName.Name=Name;
			ComboBoxFieldName.Size=new System.Drawing.Size(121, 21);
			ComboBoxFieldName.TabIndex=1;
			
			ComboBoxFieldName.SelectedIndexChanged+=new System.EventHandler(ComboBox_SelectedIndexChanged);
			// Tag is set before Text so the handler writes the initial value back to the right
			// mapping.
			ComboBoxFieldName.Tag=this.fieldMappings[i];
			
			ComboBoxFieldName.Items.Clear();
			ComboBoxFieldName.Items.Add("");
			for(int j=0;j<TableFields.Length;j++)
			{
				ComboBoxFieldName.Items.Add(TableFields[j]);
			}
			ComboBoxFieldName.Text=fieldMappings[i].TableField;
			

			Control [] Items=new Control[2];
			Items[0]=LabelFieldName;
			Items[1]=ComboBoxFieldName;
			
			return Items;
		}

		public bool Validate()
		{
			// Returns true as soon as two different mappings name the same non-empty column, and
			// false when all chosen columns are distinct or empty; it shows no message.
			for(int i=0;i<fieldMappings.Count;i++)
			{
				string Item1=fieldMappings[i].TableField;
				for(int j=0;j<fieldMappings.Count;j++)
				{
					string Item2=fieldMappings[j].TableField;			
					if(i!=j && Item1==Item2 &&Item1!=null&&Item1.Length!=0&&Item2!=null&&Item2.Length!=0)
					{						
						return true;
					}
				}
			}
			
			return false;
		}
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Stores the selected column, or an empty string for the blank entry, in the
				// combo's mapping.
				ComboBox box=(ComboBox)sender;
				((FieldMapping)box.Tag).TableField=box.Text;
			}
			catch(Exception ex)
			{						
				ExMgr.Alert(ex);
			}
		}
	}
}
