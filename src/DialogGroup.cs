/*
 * Collects the Dialog lines that share one dialogid, in the order addDialog is called.
 */
using System.Collections.Generic;

public class DialogGroup
{
	public string dialogid;
	public List<Dialog> dialogList;

	public DialogGroup (string dialogid)
	{
		this.dialogid = dialogid;
		dialogList = new List<Dialog> ();
	}

	internal void addDialog(Dialog dialog){
		dialogList.Add (dialog);
	}
}
