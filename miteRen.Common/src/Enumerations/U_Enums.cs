/*
 * Serial number settings: a mode whose default 0 is Undefined, separate from None, and the
 * document kinds a serial number can belong to.
 */
using miteRen.Common.Enumerations.Report;

namespace miteRen.Common.Enumerations
{
    public enum SerialNumberMode
    {
        Undefined,

        None,

        Optional,

        Mandatory
    }

    public enum SerialNumberDocumentType
    {
        None,
        Transferee,
        DeliveryNotice,
        Internal,
        Invoice,
        WorkOrder,        // Delovni list
        WorkOrder2        // Delovni nalog
    }
}
