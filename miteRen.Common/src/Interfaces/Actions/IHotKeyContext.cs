/*
 * Routes shortcuts to action containers that are added with Push, taken off with Pop, or dropped
 * with Remove. Shortcuts enter through Input or Subject, or through direct ExecuteByShortcut
 * calls, and Start and Stop bracket processing.
 */
using System.Reactive.Subjects;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Interfaces.Actions;

public interface IHotKeyContext : IDisposable
{
   void Start();
   void Stop();

   void Push(IActionContainer container);

   void Pop();

   // Removes a container from context.
   void Remove(IActionContainer container);

   System.IObserver<Shortcut> Input { get; }

   /// <summary>
   /// An ISubject is both observer and observable, so it can take in shortcuts and also let
   /// subscribers watch them.
   /// </summary>
   ISubject<Shortcut> Subject { get; }

   Task ExecuteByShortcut(Shortcut shortcut);
   Task ExecuteByShortcut(List<Shortcut> shortcut);
}
