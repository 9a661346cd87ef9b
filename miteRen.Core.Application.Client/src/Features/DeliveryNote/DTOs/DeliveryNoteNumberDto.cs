/*
 * Data carrier returned by GetDeliveryNoteNumberQuery, pairing a premise, device and year with
 * current and next delivery note numbers.
 */
namespace miteRen.Core.Application.Client.Features.DeliveryNote.DTOs
{
    public class DeliveryNoteNumberDto
    {
        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;

        public int Year { get; set; }

        public int CurrentDeliveryNoteNumber { get; set; }

        public int NextDeliveryNoteNumber { get; set; }
    }
}
