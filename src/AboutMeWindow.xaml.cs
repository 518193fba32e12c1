/*
 * Shows the about window: on each activation it loads the logo image from PathCollections.logoPath
 * and writes the version label, and a mouse press on the company text opens a web address through
 * the Windows launcher. On closing, the AboutMeViewModel registration in the default SimpleIoc
 * container is dropped and then added back.
 */
using System;
using MahApps.Metro.Controls;
using GalaSoft.MvvmLight.Ioc;
using TextExtractor.ViewModels;
using TextExtractor.Models;
using System.Windows.Media.Imaging;
using TextExtractor.Utils;
using System.Windows.Controls;
using Microsoft.VisualBasic;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.Graphics.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace TextExtractor
{
    /// <summary>
    /// Interaction logic for AboutMeWindow.xaml
    /// </summary>
    public partial class AboutMeWindow : MetroWindow
    {
        public AboutMeWindow()
        {
            InitializeComponent();
        }

        private void MetroWindow_Activated(object sender, EventArgs e)
        {
            // Activated fires every time the window regains focus, so the image and label are
            // rebuilt on each activation, not only the first.
            this.imgLogo.Source = new BitmapImage(new Uri(PathCollections.logoPath));

            this.lblVersion.Content = "Version: " + TextExtractorUtils.versionNumber;
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SimpleIoc.Default.Unregister<AboutMeViewModel>();
            // Unregister comes before Register so the type is registered again after its old
            // registration is removed.
            SimpleIoc.Default.Register<AboutMeViewModel>();
        }

        private async void txbCompany_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri(@"https://www.vendor.example"));

        }
    }
}
