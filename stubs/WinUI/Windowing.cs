// Stand-in for WinUI's Microsoft.UI.Windowing (AppWindow and its presenters) and Windows.Graphics
// (PointInt32, SizeInt32). Not the vendor's code; written from the callers in part 008. The window
// here is a plain record of its presenter, position and size; Changed fires when they change.
using Windows.Foundation;
using Windows.Graphics;

namespace Windows.Graphics
{
    public struct PointInt32(int x, int y)
    {
        public int X = x;
        public int Y = y;
    }

    public struct SizeInt32(int width, int height)
    {
        public int Width = width;
        public int Height = height;
    }
}

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Microsoft.UI.Windowing
{
    public enum AppWindowPresenterKind { Default, CompactOverlay, FullScreen, Overlapped }

    public enum OverlappedPresenterState { Maximized, Minimized, Restored }

    public class AppWindowPresenter
    {
        internal AppWindowPresenter(AppWindowPresenterKind kind) => Kind = kind;

        public AppWindowPresenterKind Kind { get; }
    }

    public class OverlappedPresenter : AppWindowPresenter
    {
        internal OverlappedPresenter() : base(AppWindowPresenterKind.Overlapped) { }

        internal AppWindow? Owner { get; set; }

        public OverlappedPresenterState State { get; private set; } = OverlappedPresenterState.Restored;

        public void Maximize()
        {
            State = OverlappedPresenterState.Maximized;
            Owner?.Raise(new AppWindowChangedEventArgs { DidPresenterChange = true });
        }
    }

    public class FullScreenPresenter : AppWindowPresenter
    {
        internal FullScreenPresenter() : base(AppWindowPresenterKind.FullScreen) { }
    }

    public class AppWindowChangedEventArgs
    {
        public bool DidPositionChange { get; init; }
        public bool DidSizeChange { get; init; }
        public bool DidPresenterChange { get; init; }
    }

    public class AppWindow
    {
        private readonly OverlappedPresenter _overlapped = new();
        private readonly FullScreenPresenter _fullScreen = new();

        public AppWindow()
        {
            _overlapped.Owner = this;
            Presenter = _overlapped;
        }

        public string Title { get; set; } = "";
        public AppWindowPresenter Presenter { get; private set; }
        public PointInt32 Position { get; private set; }
        /// <summary>
        /// A new window in this stub always starts at this fixed size and at position (0, 0),
        /// whereas a WinUI AppWindow reports the size and place of the real window.
        /// </summary>
        public SizeInt32 Size { get; private set; } = new(1904, 990);

        public event TypedEventHandler<AppWindow, AppWindowChangedEventArgs>? Changed;

        public void SetPresenter(AppWindowPresenterKind kind)
        {
            // Every kind other than FullScreen gives the overlapped presenter in this stub,
            // CompactOverlay included, while WinUI switches to a compact overlay presenter for
            // CompactOverlay.
            Presenter = kind == AppWindowPresenterKind.FullScreen ? _fullScreen : _overlapped;
            Raise(new AppWindowChangedEventArgs { DidPresenterChange = true });
        }

        public void Resize(SizeInt32 size)
        {
            Size = size;
            Raise(new AppWindowChangedEventArgs { DidSizeChange = true });
        }

        public void Move(PointInt32 position)
        {
            Position = position;
            Raise(new AppWindowChangedEventArgs { DidPositionChange = true });
        }

        internal void Raise(AppWindowChangedEventArgs args) => Changed?.Invoke(this, args);
    }
}
