/*
 * Wires a single shared AnalyticsClient into a XAML app. EnableAnalyticsAsync starts the client's
 * upload timer and logs hardware back presses, app suspends and app resumes. EnableAnalytics is
 * called once per page and logs a navigation event when that page loads. The event names the page
 * type and, where the page's data context exposes one, a data value.
 */
using System.Diagnostics;
using Windows.Foundation.Metadata;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace AppAnalytics
{
    public sealed partial class AppAnalyticsExt
    {
        /// <summary>
        /// Static, so every page and app event shares one client and one pending-entry stack.
        /// </summary>
        static AnalyticsClient analytics = new AnalyticsClient();

        [DefaultOverload]
        public async static void EnableAnalyticsAsync(Windows.UI.Xaml.Application application)
        {
            analytics.Start();
            HardwareButtons.BackPressed += OnBackPressed;
            application.Suspending += OnSuspending;
            application.Resuming += OnResuming;
        }

        public static void EnableAnalytics(Page page)
        {
            page.Loaded += OnPageLoaded;
            page.Unloaded += OnPageUnloaded;
        }

        private static void OnPageLoaded(object sender, Windows.UI.Xaml.RoutedEventArgs args)
        {
            var page = sender as Page;
            if (page != null)
            {
                object data = null;
                // A page whose DataContext is null logs no navigation at all, because this check
                // also wraps the logging below.
                if (page.DataContext != null)
                {
                    var dataType = page.DataContext.GetType();
                    // Tries Data, then a parameterless Item, then Entity, and the first one found
                    // wins. EmptyTypes skips indexers, which are also named Item. For a view model
                    // with both Item and Entity, Item's value is logged.
                    var dataProperty = dataType.GetProperty("Data") ?? dataType.GetProperty("Item", System.Type.EmptyTypes) ?? dataType.GetProperty("Entity");
                    if (dataProperty != null)
                    {
                        data = dataProperty.GetValue(page.DataContext);
                    }

                    if (data != null)
                        analytics.LogNavigation(page.GetType().Name, data.ToString());
                    else
                        analytics.LogNavigation(page.GetType().Name);

                    // Writes each string-valued property to debug output only. A getter that
                    // throws is skipped, so one failing property does not stop the loop.
                    var props = page.DataContext.GetType().GetProperties();
                    foreach (var prop in props)
                    {
                        try
                        {
                            var value = prop.GetValue(page.DataContext);
                            if (value is string)
                            {
                                Debug.WriteLine("{0}: {1}", prop.Name, value);
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }

        private static void OnPageUnloaded(object sender, Windows.UI.Xaml.RoutedEventArgs args)
        {
            var page = sender as Page;
            if (page != null)
            {
                Debug.WriteLine("{0}", page.GetType());
            }
        }

        private static void OnBackPressed(object sender, BackPressedEventArgs args)
        {
            analytics.LogCustomAction("backpressed");
        }

        private static void OnSuspending(object sender, Windows.ApplicationModel.SuspendingEventArgs args)
        {
            analytics.LogAppSuspending();
        }

        private static void OnResuming(object sender, object args)
        {
            analytics.LogAppResuming();
        }
    }
}
