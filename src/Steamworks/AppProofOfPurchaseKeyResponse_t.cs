/*
 * Native-layout Steamworks callback, id 1013, reporting a result, an app id and a purchase key.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	[CallbackIdentity(1013)]
	public struct AppProofOfPurchaseKeyResponse_t
	{
		public const int k_iCallback = 1013;
		public EResult m_eResult;
		public uint m_nAppID;

		/// <summary>
		/// ByValTStr with SizeConst 64 maps an inline 64-character buffer, not a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string m_rgchKey;
	}
}
