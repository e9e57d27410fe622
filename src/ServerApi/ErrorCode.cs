/*
 * Byte server error codes in numeric bands: restricted actions below 10, custom game results at 40
 * and 41, and general request failures from 89 to 100.
 */
namespace MW2.ServerApi
{
	public enum ErrorCode : byte
	{
		/* Restricted actions */
		
		NOT_ENOUGH_MONEY           =  1,
		NOT_AVAILABLE              =  2,
		ALREADY_HAVE               =  3,
		NOT_FOUND                  =  4, 
		NOT_MODIFIED               =  9, 

		/* Custom games */
		
		CUSTOM_KICKED              = 40, 
		CUSTOM_HOST_LEFT           = 41, 

		/// <summary>
		/// The 89 to 100 band covers auth, bans, timeouts, validation, transport and internal
		/// failures; UNKNOWN 100 is the highest code.
		/// </summary>
		UPDATE_AUTH                = 89,
		WRONG_AUTH                 = 90,
		BANNED                     = 91,
		TIMEOUT                    = 92,
		VALIDATION                 = 93,
		NOT_IMPLEMENTED            = 94, 
		NEED_CLIENT_UPGRADE        = 95, 
		NOT_AUTHORIZED             = 96, 
		BAD_REQUEST                = 97, 
		TRANSPORT_ERROR            = 98, 
		INTERNAL_ERROR             = 99, 
		UNKNOWN                    = 100,
	}
}
