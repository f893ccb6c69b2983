/*
 * Possible outcomes of an object selection: nothing, select, or deselect.
 */
namespace Prinetix.Swaperoo
{
    public enum ObjectSelectionResponse
    {
	    None,
	    Select,
        Deselect,
    }
}
