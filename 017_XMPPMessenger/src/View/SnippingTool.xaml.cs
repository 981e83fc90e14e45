/*
 * Shows a screen-sized window over a still image of the screen, with a frame (snipper), and saves
 * the screen area inside that frame as a bitmap file. Accept or Return starts the capture. The
 * frame is hidden, a half-second dispatcher timer fires once, and the pixels are copied, converted
 * to a WPF bitmap and written to the temporary folder before the window closes. Cancel or Escape
 * closes the window without a capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using XMPPMessenger.Tools;

namespace XMPPMessenger.View
{
	public partial class SnippingTool : Window
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public SnippingTool()
		{
			InitializeComponent();
		}

		private void btnAccept_Click(object sender, RoutedEventArgs e)
		{
			TakeScreenshot();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			var src = Utils.GetScreenImage();
			if (src != null)
			{
				dummyScreen.Source = src;
			} 
			Width = (int)SystemParameters.PrimaryScreenWidth;
			Height = (int)SystemParameters.PrimaryScreenHeight;
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return)
			{
				TakeScreenshot();
			}
			else if (e.Key == Key.Escape)
			{
				Close();
			}
			// Every key is marked handled, not just Return and Escape, so no key reaches the child
			// controls.
			e.Handled = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void TakeScreenshot()
		{
			// Hiding the frame and waiting 500 ms before copying gives the screen time to redraw
			// without it, so the frame does not appear in the capture.
			snipper.Visibility = Visibility.Hidden;
			var timer = new System.Windows.Threading.DispatcherTimer();
			timer.Interval = TimeSpan.FromMilliseconds(500);
			timer.Tick += delegate (object obj, EventArgs args)
			{
				InternalTakeScreenshot();
				timer.Stop();
			};
			timer.Start();
		}
		
		private void InternalTakeScreenshot()
		{
			BitmapSource src = null;
			try
			{
				// Subtracting 2 and starting at (1,1) leaves out a 1-pixel edge on each side. For
				// example, a 302x202 frame gives a 300x200 bitmap.
				// The frame is measured in device-independent units, the screen copy in pixels.
				DpiScale dpi = VisualTreeHelper.GetDpi(snipper);
				using (System.Drawing.Bitmap scrBmp = new System.Drawing.Bitmap((int)((snipper.Width - 2) * dpi.DpiScaleX), (int)((snipper.Height - 2) * dpi.DpiScaleY), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(scrBmp))
					{
						Point point = snipper.PointToScreen(new Point(1, 1));
						g.CopyFromScreen((int)point.X, (int)point.Y, 0, 0, scrBmp.Size);
						IntPtr hBitmap = scrBmp.GetHbitmap();
						try
						{
							src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
								 hBitmap,
								 IntPtr.Zero,
								 Int32Rect.Empty,
								 BitmapSizeOptions.FromEmptyOptions());
						}
						finally
						{
							// GetHbitmap creates a GDI bitmap that has to be freed by hand, and
							// the finally frees it even if the conversion throws.
							Utils.DeleteObject(hBitmap);
						}
					}
				}
				// The file name carries the capture time down to the second.
				Utils.SaveImageToFile(src, "bmp", XMPPMessenger.Tools.Constants.TemporaryPath + @"\" + "Screenshot_" + DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + ".bmp");
			}
			catch (Exception ex)
			{
				log.Error("", ex);
			}
			// The window closes whether the capture succeeded or only logged an error.
			Close();
		}
	}
}
