using UnityEngine;
using MW2.Managers;

namespace MW2.Database
{
    /// <summary>
    /// Server-side offer record, naming the offer type, the window it opens in, and a chest id.
    /// </summary>
    public class OfferInfo: DatabaseServerItem<OfferInfo> 
    {

        public OffersManager.Type offerType;

        public OffersManager.WindowType windowType;

        public int chestId;

    }

}
