/*
 * An empty subclass of Container; all its behavior comes from Container.
 */
namespace MW2.UI.Mobile {
	
	public class MobileContainerBase : Container {
		
	}
	
}
