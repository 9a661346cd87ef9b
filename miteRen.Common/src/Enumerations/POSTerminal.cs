/*
 * Terminal kinds. Four carry a Country attribute listing where they apply, e.g. SIXPayments for
 * Slovenia and Croatia; the rest carry none.
 */
using miteRen.Common.Attributes;

namespace miteRen.Common.Enumerations
{
    public enum POSTerminal
    {
        Undefined,
        [Country(Country.Slovenia)] Bankart,
        [Country(Country.Slovenia, Country.Croatia)] SIXPayments,
        [Country(Country.Slovenia, Country.Croatia)] Lannezo,
        [Country(Country.Croatia)] Monri,
        All,
        NFC_Card_Payment,
        Simulator,
        System
    }
}
