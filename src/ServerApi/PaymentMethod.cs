/*
 * Byte payment method: Apple 0, Android 1, Unknown 2.
 */
namespace MW2.ServerApi
{
	public enum PaymentMethod : byte
	{
		Apple = 0,
		Android,
		Unknown
	}	
}
