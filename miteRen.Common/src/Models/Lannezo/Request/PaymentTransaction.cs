/*
 * Pairs the requested amounts with proprietary tags, which default to null.
 */
using miteRen.Common.Models.Lannezo;

namespace miteRen.Common.Models.Lannezo.Request
{
    public class PaymentTransaction
    {
        public AmountsReq AmountsReq { get; set; } = new AmountsReq();
        public ProprietaryTags? ProprietaryTags { get; set; }
    }
}
