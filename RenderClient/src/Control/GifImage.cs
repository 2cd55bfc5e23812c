using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RenderClient.Control
{
    /// <summary>
    /// 加载动画: an Image that plays the frames of the loading GIF (Images/loading.gif, a
    /// resource of the program) while it is visible.
    /// </summary>
    public class GifImage : Image
    {
        private readonly GifBitmapDecoder decoder;
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private int frameIndex;

        public GifImage()
        {
            decoder = new GifBitmapDecoder(new Uri("pack://application:,,,/Images/loading.gif"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            Source = decoder.Frames[0];
            // The GIF's frame delay is in 1/100 s; all its frames use the first one's.
            ushort delay = (ushort)((BitmapMetadata)decoder.Frames[0].Metadata).GetQuery("/grctlext/Delay");
            timer.Interval = TimeSpan.FromMilliseconds(delay * 10);
            timer.Tick += Timer_Tick;
            // The timer runs only while the image is shown.
            IsVisibleChanged += GifImage_IsVisibleChanged;
        }

        private void GifImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            frameIndex = (frameIndex + 1) % decoder.Frames.Count;
            Source = decoder.Frames[frameIndex];
        }
    }
}
