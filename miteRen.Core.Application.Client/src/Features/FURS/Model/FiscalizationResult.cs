/*
 * Holds the outcome of one fiscalization attempt: a success flag, the ZOI and EOR code strings,
 * and a message. HasEOR and HasZOI count a code as present only when it is neither null nor empty.
 */
using System.Text.Json.Serialization;

namespace miteRen.Core.Application.Client.Features.FURS.Model
{
    public class FiscalizationResult
    {
        public bool IsOk { get; set; } = false;

        public string ZOI { get; set; } = string.Empty;

        public string EOR { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        public bool HasEOR()
        {
            return !string.IsNullOrEmpty(EOR);
        }

        public bool HasZOI()
        {
            return !string.IsNullOrEmpty(ZOI);
        }
    }
}
