/*
 * Exposes connectivity in two forms: current boolean snapshots for general and admin reachability,
 * and observables that push changes to each.
 */
using System;

namespace miteRen.Core.Application.Client.Services
{
    public interface INetworkConnectionState
    {
        bool HasConnection { get; }
    
        bool HasAdminConnection { get; }
    
        IObservable<bool> Connected { get; }
        IObservable<bool> IsAdminAccessible { get; }
    }
}
