/*
 * Keeps a copied value in a shared in-process instance and puts on the system clipboard only a
 * format named from the value's type. Load and Contains return or confirm the value only while the
 * clipboard still carries that format, so copying anything else hides it.
 */
using System;

public sealed class ClipboardObjectStore
{
	private static ClipboardObjectStore instance;

	private object storedObject;

	public Type DataType;

	private string formatName;

	private ClipboardObjectStore()
	{
	}

	private static ClipboardObjectStore GetInstance()
	{
		return instance ?? (instance = new ClipboardObjectStore());
	}

	public static void Store(Type type, object value)
	{
		GetInstance().DataType = type;
		GetInstance().storedObject = value;
		GetInstance().formatName = System.Windows.Forms.DataFormats.GetFormat(type.FullName).Name;
		System.Windows.Forms.DataObject dataObject = new System.Windows.Forms.DataObject();
		// The clipboard entry holds a bare object, because Load and Contains test only for the
		// format; the value itself comes back from storedObject.
		dataObject.SetData(GetInstance().formatName, false, new object());
		System.Windows.Clipboard.SetDataObject(dataObject, false);
	}

	public static object Load()
	{
		System.Windows.IDataObject dataObject = System.Windows.Clipboard.GetDataObject();
		if (dataObject != null && GetInstance().formatName != null && dataObject.GetDataPresent(GetInstance().formatName))
		{
			return GetInstance().storedObject;
		}
		return null;
	}

	public static bool Contains(Type type)
	{
		System.Windows.IDataObject dataObject = System.Windows.Clipboard.GetDataObject();
		// The type must match exactly, so a base or derived type returns false.
		return GetInstance().storedObject != null && dataObject != null && dataObject.GetDataPresent(GetInstance().formatName) && type == GetInstance().DataType;
	}

	public static Type GetStoredType()
	{
		return GetInstance().DataType;
	}
}
