/*
 * Shows an uploaded image and lets the user save it. The save handler accepts the displayed source
 * only when it is a BitmapImage, asks for a file name, and writes the image as JPEG. When the
 * window closes, the ImageDetailViewModel registration is removed from SimpleIoc and then added
 * back.
 */
using System;
using MahApps.Metro.Controls;
using GalaSoft.MvvmLight.Ioc;
using System.IO;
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
using System.Drawing;
using System.Windows;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Security.Cryptography;
using MahApps.Metro.Controls.Dialogs;
using BitmapFrame = System.Windows.Media.Imaging.BitmapFrame;

namespace TextExtractor
{
    /// <summary>
    /// Interaction logic for ImageDetailWindow.xaml
    /// </summary>
    public partial class ImageDetailWindow : MetroWindow
    {
        public ImageDetailWindow()
        {
            InitializeComponent();
        }
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SimpleIoc.Default.Unregister<ImageDetailViewModel>();
            SimpleIoc.Default.Register<ImageDetailViewModel>();
        }

        private async void btnSaveImage_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new SaveFileDialog()
            {
                Title = "Save picture as ",
                Filter = "Image Files(*.jpg; *.jpeg; *.gif; *.bmp)|*.jpg; *.jpeg; *.gif; *.bmp"
            };

            
            // The "as" cast gives null for any source that is not a BitmapImage, and that case
            // goes to the warning branch.
            BitmapImage src = this.imgUploaded.Source as BitmapImage;
            if(src != null)
            {
                // ShowDialog returns a nullable bool, so false and null both count as cancel and
                // nothing is written.
                if (sfd.ShowDialog() == true)
                {
                    // The encoder is always JPEG, so a name ending in .gif or .bmp still receives
                    // JPEG data.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(src));
                    // File.Create overwrites an existing file, and the using block closes the
                    // stream after Save has written to it.
                    using (var stream = File.Create(sfd.FileName))
                    {
                        encoder.Save(stream);
                    }
                }
            }
            else
            {
               await DialogManager.ShowMessageAsync(this, "Warning", "No image to save.");
            }

           

        }
    }
}
