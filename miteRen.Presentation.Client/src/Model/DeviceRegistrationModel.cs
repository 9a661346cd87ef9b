/*
 * Form model for device registration holding a server URL and an activation code; data annotations
 * make both required and supply their labels and messages.
 */
using System.ComponentModel.DataAnnotations;

namespace miteRen.Presentation.Client.Model;
public class DeviceRegistrationModel
{
    [Required(ErrorMessage = "Pot do strežnika je obvezen vnos")]
    [Display(Name = "Pot do strežnika")]
    public string Url { get; set; } = string.Empty;

    [Required(ErrorMessage = "Aktivacijska koda je obvezen vnos.")]
    [Display(Name = "Aktivacijska koda")]
    public string ServerId { get; set; } = string.Empty;
}
