/*
 * Shows an animated GIF in a WPF Image by stepping through its decoded frames on a timer. Setting
 * GIFSource decodes the file and starts a thread-pool timer. Each tick passes work to the UI
 * thread through the Dispatcher, which swaps Source to the next frame. StopTimer runs before a new
 * source is loaded and when the control is unloaded. The frame index and the updating flag are
 * shared between the timer thread and the UI thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls;

namespace TA.Server
{

    /// <summary>
    /// AnimatedGIFViewer Control Class
    /// </summary>
    public class AnimatedGIFViewer : System.Windows.Controls.Image
    {
        #region Fields

        /// <summary>
        /// Holds every frame of the current GIF; it is null when GIFSource is null, and no timer is
        /// started then.
        /// </summary>
        GifBitmapDecoder _animation;
        /// <summary>
        /// A System.Threading timer, so its callback runs on a pool thread, first after 25 ms and
        /// then every 25 ms.
        /// </summary>
        Timer _frameTimer;
        /// <summary>
        /// 1 from a tick until its frame is rendered on the UI thread; a tick arriving meanwhile
        /// returns at once, so slow rendering drops ticks instead of queuing them.
        /// </summary>
        int _frameUpdating;
        /// <summary>
        /// Index of the frame shown on the next tick; reset to 0 for each new source.
        /// </summary>
        int _currentFrame;

        #endregion

        #region Dependancy Properties

        /// <summary>
        /// GIFSource DependencyProperty
        /// </summary>
        public static readonly DependencyProperty GIFSourceProperty =
            DependencyProperty.Register("GIFSource", typeof(Uri), typeof(AnimatedGIFViewer),
            new FrameworkPropertyMetadata(null,new PropertyChangedCallback(GIFSourceChangeCallback)));

        /// <summary>
        /// Gets or sets the GIFSource property.  This dependency property
        /// indicates the URI to the GIF to show.
        /// </summary>
        public Uri GIFSource
        {
            // GetValue gives null when nothing is set, and the as-cast keeps that null.
            get 
            { return GetValue(GIFSourceProperty) as Uri; }
            set 
            { SetValue(GIFSourceProperty, value); }
        }

        /// <summary>	
        /// Handles changes to the GIFSource DependencyProperty.	
        /// </summary>	
        /// <param name="target">The Object that the property was set on.</param>	
        /// <param name="args">The event data.</param>	
        static void GIFSourceChangeCallback(DependencyObject target, DependencyPropertyChangedEventArgs args)	
        {	
            //Get the target Object and convert it to the correct type from the	
            //more general DependencyObject
            AnimatedGIFViewer _control = target as AnimatedGIFViewer;	

            //Run the shared updating code to select and configure the new timer
            if (_control != null) _control.UpdateAnimatedGIF();	
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor. Stops the animation when the control is unloaded, and starts it
        /// again when the control is loaded again.
        /// </summary>
        public AnimatedGIFViewer()
        {
            Loaded += AnimatedGIFViewer_Loaded;
            Unloaded += AnimatedGIFViewer_Unloaded;
        }

        #endregion

        #region Change Handling

        /// <summary>
        /// Handles changes to the GIFSource DependencyProperty.
        /// </summary>
        void UpdateAnimatedGIF()
        {
            //Stop any existing timer
            StopTimer();

            //Select and set the encoding for use to the new image, or null if none
            if(GIFSource != null)
                _animation = new GifBitmapDecoder(GIFSource, 
                    BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default); 
            else             
                _animation = null;	            

            //Update the initial frame
            _currentFrame = 0;

            //Start a new timer, but use the shared updating
            //code just in case the update is coming from somewhere
            //other than our own thread, to maintain thread safety
            if (_animation != null)
                _frameTimer = new Timer(FrameUpdating, null, 
                    25, 25);
        }

        #endregion

        #region Updating

        /// <summary>
        /// Called when the timer ticks. Since we're usually not creating the
        /// timer on the UI thread, this may by called on a non-UI thread so
        /// has to be thread-safe with respect to accessing our visual tree.
        /// </summary>
        /// <param name="state">Unused callback state object.</param>
        void FrameUpdating(object state)
        {
            //Check and set the updating flag in one step, so overlapping ticks on other
            //pool threads return at once
            if (Interlocked.CompareExchange(ref _frameUpdating, 1, 0) == 1) return;

            //Queue the core updating code on the dispatcher without waiting for it, so that
            //StopTimer on the UI thread never waits for a tick that waits for the UI thread;
            //RenderNextFrame sets the updating flag back
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                new Action(RenderNextFrame));
        }

        /// <summary>
        /// Renders the next frame in our GIF to the screen.
        /// </summary>
        void RenderNextFrame()
        {
            //Set the updating flag back since this update runs now
            _frameUpdating = 0;

            //A frame queued before the source was cleared has nothing to show
            if (_animation == null) return;

            //Set the new current bitmap source to the next frame of the GIF;
            Source = _animation.Frames[_currentFrame]; 

            //Update the current frame, wrapping to the beginning if necessary
            _currentFrame++;
            // Wraps the index: with 4 frames, after frame 3 is shown the index becomes 4, equals
            // Count and goes back to 0, so each frame stays for one 25 ms tick.
            if (_currentFrame == _animation.Frames.Count) 
                _currentFrame = 0;
        }

        #endregion

        #region Load and Unload Handling

        /// <summary>
        /// Starts the animation again for the current source when the control is loaded after
        /// an unload stopped it.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event args.</param>
        void AnimatedGIFViewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (_frameTimer == null) UpdateAnimatedGIF();
        }

        /// <summary>
        /// Handles the control unloading by shutting off the timer (calling the
        /// shared updating code).
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event args.</param>
        void AnimatedGIFViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops frame updates once the control leaves the visual tree.
            StopTimer();
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        void StopTimer()
        {
            //Explicitly stop timer if one is set
            if (_frameTimer != null)
            {
                // Disposing with a wait handle signals the handle once callbacks already running
                // have finished.
                AutoResetEvent _eventHandle = new AutoResetEvent(false);
                _frameTimer.Dispose(_eventHandle);
                // Waits at most 500 ms; after that, stopping goes on even if a callback is still
                // running, and the handle is left open for the timer to signal later.
                if (_eventHandle.WaitOne(500)) //wait for callbacks to end
                    _eventHandle.Close();
                // Cleared so the next timer's ticks are not skipped by a flag left set.
                _frameUpdating = 0;     //just in case a callbackwas aborted

                // Null marks that no timer runs, so a second StopTimer call does nothing.
                _frameTimer = null;           
            }
        }

        #endregion


    }
}
