/*
 * Sets SimpleIoc as the service locator and registers MainViewModel in the static constructor;
 * Main resolves the view model from that container.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace PCB_Client
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
