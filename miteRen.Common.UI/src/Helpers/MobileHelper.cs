namespace miteRen.Common.UI.Helpers
{
    public static class MobileHelper
    {
        public static bool IsMobile
        {
            get 
            {

#if WINDOWS
                return false;
#else
                return OperatingSystem.IsAndroid() || OperatingSystem.IsIOS();
#endif
            }
        }

        public static bool IsAndroid
        {
            get
            {
                return false;
            }
        }
    }
}
