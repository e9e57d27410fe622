/*
 * Empty tutorial container; all behaviour comes from TutorialsContainerBase.
 */
namespace MW2.UI.Mobile.Tutorials
{
	public class TutorialsContainer : TutorialsContainerBase
	{
		
	}
}
