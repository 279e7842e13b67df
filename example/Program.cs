// The phone's part: starts the component as a phone app does and raises the phone's events.
using System;
using AppAnalytics;
using Windows.ApplicationModel;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Example
{
    class ItemPage : Page
    {
    }

    static class Program
    {
        static void Main()
        {
            var application = new Application();
            AppAnalyticsExt.EnableAnalyticsAsync(application);
            // According to the tests, the Item property of the DataContext becomes the last
            // parameter of the navigation entry logged on load.
            var page = new ItemPage { DataContext = new { Item = "first item" } };
            AppAnalyticsExt.EnableAnalytics(page);

            // Invokes the stub's event fields directly, in the order a phone raises them. Resuming
            // gets null arguments, as in the tests.
            page.Loaded(page, new RoutedEventArgs());
            HardwareButtons.BackPressed(null, new BackPressedEventArgs());
            page.Unloaded(page, new RoutedEventArgs());
            application.Suspending(application, new SuspendingEventArgs());
            application.Resuming(application, null);

            Console.WriteLine("Logged; the upload in ten minutes sends it. Press Enter to stop.");
            // Waiting here keeps the process alive for the upload timer, whose pool threads end
            // when Main returns.
            Console.ReadLine();
        }
    }
}
