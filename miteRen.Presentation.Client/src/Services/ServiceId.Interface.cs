/*
 * Interface whose single member is a read-only string Id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace miteRen.Presentation.Client.Services;

public interface ServiceId
{
	string Id { get; }
}
