using System;
using System.Windows;

namespace dorvatra.common
{
    /// <summary>
    /// Shows the splash screen while a long task runs: Open shows it, Dispose closes it, so a
    /// using block covers the task.
    /// </summary>
    public class SplashScreenScope : IDisposable
    {
        private SplashScreen _Splash;

        private SplashScreenScope()
        {
            _Splash = new SplashScreen("Resources/SplashScreen.png");
            // false keeps the splash open until Dispose closes it.
            _Splash.Show(false);
        }

        /// <summary>
        /// Shows the splash screen until the returned scope is disposed.
        /// </summary>
        public static SplashScreenScope Open()
        {
            return new SplashScreenScope();
        }

        /// <summary>
        /// Closes the splash screen with a short fade; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_Splash != null)
            {
                _Splash.Close(TimeSpan.FromMilliseconds(500));
                _Splash = null;
            }
        }
    }
}
