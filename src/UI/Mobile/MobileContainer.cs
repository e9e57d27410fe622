/*
 * An empty subclass of MobileContainerBase; all its behavior comes from the base.
 */
namespace MW2.UI.Mobile {
	
	public class MobileContainer : MobileContainerBase {
		
	}
	
}
