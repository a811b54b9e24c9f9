/*
 * Builds one row per field mapping at run time: the mapping name, a drop-down of table columns
 * and, for required mappings, a star, followed by a "* - required" note. Open stores the mappings
 * and column names that GetItem and the combo handler use. Each combo writes its text back into
 * the mapping held in its Tag. The wizard calls Validate on the edited mappings before it moves
 * on.
 */
namespace Common
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class MappingBox : System.Windows.Forms.UserControl
	{
		private FieldMappings fieldMappings;
		private string[] TableFields;
		private System.ComponentModel.Container components = null;
		public MappingBox()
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
		}
		/// <summary>
		/// When true, which is the default, the combos accept only listed columns; set CanEnter
		/// before Open, because GetItem reads it as the rows are built.
		/// </summary>
		private bool canEnter=true;
		public bool CanEnter
		{ 
			set
			{
				canEnter=value;
			}
		}
		#endregion

		public void Open(FieldMappings fieldMappings, string[] tableFields)
		{
			this.fieldMappings=fieldMappings;
			TableFields=tableFields;
			
			// Disposing a child removes it from Controls, so the loop runs from the end to keep
			// the indices valid.
			for(int i=Controls.Count-1;i>=0;i--)
				Controls[i].Dispose();
			Controls.Clear();
			for(int i=0;i<fieldMappings.Count;i++)
			{
				// An unmapped entry is matched to a column with exactly the same name: mapping
				// Email with column Email gives TableField Email, while a column named email does
				// not match.
				if(fieldMappings[i].TableField.Length==0)
				{
					string str =fieldMappings[i].Name;
					for(int j=0;j<TableFields.Length;j++)
					{
						if(TableFields[j]==str)
						{
							fieldMappings[i].TableField=str;
						}
					}
				}
				Controls.AddRange(GetItem( 
					i, fieldMappings[i].Name, fieldMappings[i].IsRequired));
			}
			Controls.Add(GetLabel(fieldMappings.Count));
		}

		public Control GetLabel(int count)
		{
			Label LabelDesc=new System.Windows.Forms.Label();
			LabelDesc.AutoSize=true;
			// Placed 30 pixels below the last row: with 3 mappings the last row is at 12+25*2=62
			// and the note at 92.
			LabelDesc.Location=new System.Drawing.Point(4, 12+25*(count-1)+30);
			LabelDesc.Name="labelDescription";
			LabelDesc.Size=new System.Drawing.Size(15,5);
			LabelDesc.TabIndex=0;
			LabelDesc.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
			LabelDesc.Text="* - required";

			return LabelDesc;
		}

		public Control[] GetItem(int i, string Name, bool required)
		{
			
			Label LabelFieldName=new System.Windows.Forms.Label();
			Label LabelRequired =new System.Windows.Forms.Label();
			ComboBox ComboBoxFieldName=new System.Windows.Forms.ComboBox();


			LabelFieldName.AutoSize=true;
			// Rows are 25 pixels apart, so row 0 sits at y=12 and row 2 at y=62.
			LabelFieldName.Location=new System.Drawing.Point(4, 12+25*i);
			LabelFieldName.Name="LabelFieldName";
			LabelFieldName.Size=new System.Drawing.Size(100,24); 
			LabelFieldName.TabIndex=0;
			LabelFieldName.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
			LabelFieldName.Text=Name;

			LabelRequired.AutoSize=true;
			LabelRequired.Location=new System.Drawing.Point(255, 12+25*i);
			LabelRequired.Name="LabelRequired";
			LabelRequired.Size=new System.Drawing.Size(10,10);
			LabelRequired.TabIndex=0;
			LabelRequired.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
			LabelRequired.Text="*";

			if(canEnter)
			{
				ComboBoxFieldName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			}
			ComboBoxFieldName.Location=new System.Drawing.Point(128, 12+25*i);
			ComboBoxFieldName.Name=Name;
			ComboBoxFieldName.Size=new System.Drawing.Size(121, 21);
			ComboBoxFieldName.TabIndex=1;
			
			ComboBoxFieldName.SelectedIndexChanged+=new System.EventHandler(ComboBox_SelectedIndexChanged);
			// Tag is set before Text below, so the change handler already knows which mapping to
			// update.
			ComboBoxFieldName.Tag=this.fieldMappings[i];
			
			ComboBoxFieldName.Items.Clear();
			// The empty first entry stands for an unmapped field.
			ComboBoxFieldName.Items.Add("");
			for(int j=0;j<TableFields.Length;j++)
			{
				ComboBoxFieldName.Items.Add(TableFields[j]);
			}
			ComboBoxFieldName.Text=fieldMappings[i].TableField;
			

			Control [] Items=new Control[3];
			Items[0]=LabelFieldName;
			Items[1]=ComboBoxFieldName;
			if(required)
				Items[2]=LabelRequired;

			return Items;
		}

		public bool Validate()
		{
			// The first pass fails when two mappings share the same non-empty column, while empty
			// columns may repeat. The second pass fails when a required mapping is left empty.
			// Each failure shows a message and stops at the first problem found.
			for(int i=0;i<fieldMappings.Count;i++)
			{
				string Item1=fieldMappings[i].TableField;
				for(int j=0;j<fieldMappings.Count;j++)
				{
					string Item2=fieldMappings[j].TableField;			
					if(i!=j && Item1==Item2 &&Item1!=null&&Item1.Length!=0&&Item2!=null&&Item2.Length!=0)
					{
						Dialogs.Information("Selected fields must not be repeated!");
						return false;
					}
				}
			}

			for(int i=0;i<fieldMappings.Count;i++)
			{
				if(fieldMappings[i].TableField.Length==0  && fieldMappings[i].IsRequired)
				{
					Dialogs.Information("Please specify "+fieldMappings[i].Name+" field");
					return false;
				}
			}
			return true;
		}
		private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Copies the shown text, which is empty for the blank entry, into the mapping tied
				// to this combo.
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
