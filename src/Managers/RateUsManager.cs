/*
 * CheckRateUs runs callback immediately and never invokes showRateUsCallback, so no rate prompt
 * appears.
 */
using System;
using MW2.ServerApi;

namespace MW2.Managers
{
	public class RateUsManager : BaseManager<RateUsManager> {
        public RateUsManager() {
        }

        public static void CheckRateUs(Action showRateUsCallback, Action callback) {
            callback();
        }
    } 
}
