/*
 * Server response carrying a settable Error and a WithError check.
 */
namespace MW2.ServerApi
{
	public interface IResponse
	{
		Error   error { get; set; }
		bool WithError();
	}
}
