/*
 * Exposes the single event EventAppTypeBitsAreNotFound and no other members.
 */
using miteRen.Common.Constants;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Services;

public interface IConstants
{

    event EventHandler EventAppTypeBitsAreNotFound;

}
