/*
 * Builds the main window around a main page made from the injected service provider and layout
 * service, and ties the customer display coordinator to that window's lifecycle. The coordinator
 * is started when the window is created, asked to synchronize on each activation, and stopped on
 * destruction before the font repository is disposed. The window title comes from assembly
 * metadata.
 */
using System.Reflection;
using System.Text;
using MauiWindow = Microsoft.Maui.Controls.Window;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;

namespace miteRen.Presentation.Client
{
    public partial class App : Application
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly LayoutService _layoutService;
        private readonly CustomerDisplayCoordinator _customerDisplayCoordinator;

        public App(IServiceProvider serviceProvider, LayoutService layoutService, CustomerDisplayCoordinator customerDisplayCoordinator)
        {
            this.InitializeComponent();
            _serviceProvider = serviceProvider;
            _layoutService = layoutService;
            _customerDisplayCoordinator = customerDisplayCoordinator;
        }

        /// <summary>
        /// Holds the most recently created window; the destroying handler reads it to detach
        /// handlers.
        /// </summary>
        public static MauiWindow? Window { get; private set; }

        protected override MauiWindow CreateWindow(IActivationState? activationState)
        {
            var window = new MauiWindow(new MainPage(_serviceProvider, _layoutService));
            Window = window;
            window.Destroying += Window_Destroying;
            window.Activated += Window_Activated;
            // Start runs on the window's Created event, not during CreateWindow itself.
            window.Created += (_, _) => _customerDisplayCoordinator.Start();

            var title = new StringBuilder();
            var assembly = Assembly.GetExecutingAssembly();
            var titleAttributes = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (titleAttributes.Length != 0)
            {
                title.Append(((AssemblyTitleAttribute)titleAttributes[0]).Title);
            }
            var version = assembly.GetName().Version;
            if (title.Length > 0)
            {
                title.Append(' ');
            }
            if (version is not null)
            {
                title.Append(version.ToString());
            }
            window.Title = title.ToString();

            window.MinimumWidth = 500;
            window.MinimumHeight = 500;

            return window;
        }
        private void Window_Destroying(object? sender, EventArgs e)
        {
            // Stop the customer display before tearing down DevExpress font rendering.
            _customerDisplayCoordinator.Stop();

            // Exceptions from disposal are swallowed, so the handler still reaches the
            // unsubscription below.
            try
            {
                // Dispose DevExpress font repository while the window is still valid.
                DevExpress.Drawing.DXFontRepository.Instance.Dispose();
            }
            catch
            {
                // Best-effort cleanup during shutdown.
            }

            // Detaches both handlers from the window held in the static Window property.
            if (Window is not null)
            {
                Window.Activated -= Window_Activated;
                Window.Destroying -= Window_Destroying;
            }
        }

        private void Window_Activated(object? sender, EventArgs e)
        {
            // Runs on every activation, so synchronization is requested repeatedly over the
            // window's life, not once.
            _customerDisplayCoordinator.RequestSynchronization();
        }
    }
}
