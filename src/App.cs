/*
 * Prepares the WPF application when it starts and logs errors that reach the UI dispatcher.
 * Startup turns on TLS 1.2 and registers the Syncfusion license. It then hooks the exception
 * handler, registers services and view models in the SimpleIoc default container, and applies any
 * saved theme. Logged exceptions carry the machine, the user and the innermost stack frame.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using ControlzEx.Theming;
using GalaSoft.MvvmLight.Ioc;
using MahApps.Metro.Controls.Dialogs;
using Syncfusion.Licensing;
using TextExtractor.Utils;
using TextExtractor.ViewModels;

namespace TextExtractor
{
    public partial class App : Application
    {
        void Application_DispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            // Frame 0 is where the exception was thrown; passing true asks for file info, and
            // GetFileLineNumber returns 0 when no symbols are available.
            StackFrame stackFrame = new StackTrace(e.Exception, true).GetFrame(0);
            var lineNumber = stackFrame.GetFileLineNumber();


            ExceptionHandlingUtils.LogException(new Exception($"{Environment.MachineName} {Environment.UserName} | {stackFrame} {lineNumber} |  {e.Exception.Source} \nError:  {e.Exception.Message}\r\n{e.Exception.StackTrace}\n"));
            // Marking it handled keeps the application running instead of shutting down.
            e.Handled = true;
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                SyncfusionLicenseProvider.RegisterLicense(
                    "YOUR_SYNCFUSION_LICENSE_KEY");

                // Only exceptions raised on the UI dispatcher thread reach this handler.
                Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
                SimpleIoc.Default.Register<SQLiteDBHelper>();
                // The factory hands every resolve the shared DialogCoordinator instance.
                SimpleIoc.Default.Register<IDialogCoordinator>(() => DialogCoordinator.Instance);
                SimpleIoc.Default.Register<TextExtractorViewModel>();
                SimpleIoc.Default.Register<AboutMeViewModel>();
                SimpleIoc.Default.Register<ImageDetailViewModel>();
                base.OnStartup(e);
                var lastAccentSaved = MVVMLightUtils.GetSavedAccentWithDarkOrLightMode();
                // An empty or missing saved value leaves the default theme in place.
                if (!string.IsNullOrEmpty(lastAccentSaved))
                {
                    ThemeManager.Current.ChangeTheme(this, lastAccentSaved);
                    ThemeManager.Current.ChangeTheme(Current, lastAccentSaved);
                }
            }
            catch (Exception exception)
            {
                // Any setup failure is shown to the user instead of propagating.
                MessageBox.Show(exception.Message);
            }
        }
    }
}
