/*
 * Lets a property grid edit a value as a folder path through a modal dialog.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;

namespace PCB_Client
{
	public class FolderNameEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The current value seeds the dialog's path, and a cancelled dialog returns that value
			// unchanged.
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			if (value != null)
			{
				dialog.DirectoryPath = string.Format("{0}", value);
			}
			if (dialog.ShowDialog(IntPtr.Zero) == System.Windows.Forms.DialogResult.OK)
			{
				return dialog.DirectoryPath;
			}
			return value;
		}
	}
}
