using Android.Views;
using ZXing.Net.Maui;

namespace miteRen.Presentation.Client.Platforms.Android.Pages;

public partial class CameraView : ContentPage
{
}
