/*
 * Empty async loader screen; its behaviour comes entirely from AsyncLoaderScreenBase.
 */
namespace MW2.UI.Other.AsyncLoader
{
	public class AsyncLoaderScreen : AsyncLoaderScreenBase
	{
		
	}
}
