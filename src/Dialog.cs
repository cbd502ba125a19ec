/*
 * Parses one dialog line and keeps every field as a string: group id, order id, speaker, the left
 * and right character fields, the message and the background id. GameData gathers lines that share
 * a dialogid into one DialogGroup.
 */
using LitJson;

public class Dialog
{
	public string dialogid;
	/// <summary>
	/// orderid stays text and is not used for sorting. A DialogGroup keeps lines in the order they
	/// appear in the file.
	/// </summary>
	public string orderid;
	public string talker;
	public string lchar;
	public string lcharn;
	public string rchar;
	public string rcharn;
	public string message;
	public string bgid;

	public Dialog ()
	{
	}

	static internal Dialog createByJson(JsonData jsonData)
	{
		Dialog dialog = new Dialog ();
		dialog.dialogid = (string)jsonData["dialogid"];
		dialog.orderid = (string)jsonData["orderid"];
		dialog.talker = (string)jsonData["talker"];
		dialog.lchar = (string)jsonData["lchar"];
		dialog.lcharn = (string)jsonData["lcharn"];
		dialog.rchar = (string)jsonData["rchar"];
		dialog.rcharn = (string)jsonData["rcharn"];
		dialog.message = (string)jsonData["message"];
		dialog.bgid = (string)jsonData["bgid"];
		return dialog;
	}
}
