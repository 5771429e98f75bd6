/*
 * Two-value ordering choice; First equals zero, so an unset Order reads as First.
 */
namespace App.Commands
{
	public enum Order
	{
		First, 
		Second
	}
}
