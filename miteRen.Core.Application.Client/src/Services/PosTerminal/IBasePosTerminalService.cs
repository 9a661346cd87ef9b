/*
 * State shared by the Bankart, Lannezo and SIX terminal contracts: settable status and message
 * text, read-only capability flags, and System.Reactive subjects that push message text, view
 * visibility and cancelability to subscribers.
 */
using System.Reactive.Subjects;
using miteRen.Device.Common.Enums;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface IBasePosTerminalService
{
    TerminalStatus Status { get; set; }
    string LastMessage { get; set; }
    string LastErrorMessage { get; set; }
    bool SimulatePOS { get; }
    bool SupportsVoid { get; }
    public ISubject<string> Message { get; set; }
    public ISubject<bool> View { get; set; }
    public ISubject<bool> Cancelable { get; set; }
}
