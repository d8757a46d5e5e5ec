using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Browser;
using System.Diagnostics;

namespace Syriren.Controls.PhotoViewer
{
  public partial class App : Application
  {
    public App()
    {
      this.Startup += this.Application_Startup;
      this.Exit += this.Application_Exit;
      this.UnhandledException += this.Application_UnhandledException;

      InitializeComponent();
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // The viewer control is the whole application surface.
      this.RootVisual = new SyrirenPhotoViewer();
    }

    private void Application_Exit(object sender, EventArgs e)
    {
    }

    private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
    {
      // If the app is running on the Visual Studio debugger, then
      // let the runtime handle the error.
      if (!Debugger.IsAttached)
      {
        // Set the exception as handled. This will prevent the
        // debugger from breaking while running on Visual Studio.
        e.Handled = true;

        // Start a threaded message loop in order to prevent the popup
        // dialog box from causing the UnhandledException event from firing
        // repeatedly. 
        // This is important because when the user clicks the OK button
        // on the popup dialog, that will cause the UnhandledException event
        // to fire again, which will cause the dialog box to rapidly appear
        // then disappear over and over.
        Deployment.Current.Dispatcher.BeginInvoke(() =>
        {

          // Call the ReportErrorToDOM method to push the error
          // message to the DOM for display.
          ReportErrorToDOM(e);
        });
      }
    }

    private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
    {
      // Any failure while reporting is swallowed, so reporting cannot raise a further unhandled
      // exception.
      try
      {
        string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
        // Quotes become apostrophes and line breaks become the two characters \n, so the message
        // stays inside the script string literal.
        errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");
        // Throwing from page script surfaces the error in the browser instead of in the plug-in.
        HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
      }
      catch (Exception)
      {
      }
    }
  }
}
