/*
 * Names two data formats; TextFile is listed first, so it has value zero and is the default.
 */
namespace App.Commands
{
	public enum DataFormat
	{
		TextFile, 
		WXTide
	}
}
