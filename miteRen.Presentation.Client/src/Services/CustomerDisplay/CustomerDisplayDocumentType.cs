/*
 * Two document kinds for the customer display: invoice and delivery note.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

public enum CustomerDisplayDocumentType
{
	Invoice,
	DeliveryNote,
}
