/*
 * Two-way overlap setting; an uninitialised OverlapMode reads as Overlapping, which has value
 * zero.
 */
namespace App.Commands
{
	public enum OverlapMode
	{
		Overlapping, 
		NotOverlapping
	}
}
