using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The surface that shows the 3D viewport's frames: the renderer hands it the native surface it
    /// draws into and the image scale and quality of the graphics setting. A plain stand-in for the
    /// renderer's surface (the renderer is not rebuilt): it keeps what it is given and shows no
    /// frame of its own.
    /// </summary>
    public class IViewportSettings : Border
    {
        private IntPtr _surface;
        private int _imageScale = 1;
        private double _qualityFactor = 1;

        /// <summary>The native surface that the renderer draws into.</summary>
        public void SetCash(IntPtr surface)
        {
            _surface = surface;
        }

        /// <summary>The image scale and the quality factor of the active graphics setting.</summary>
        public void SetValue(int imageScale, double qualityFactor)
        {
            _imageScale = imageScale;
            _qualityFactor = qualityFactor;
        }

        /// <summary>Lets go of the surface when the viewport is unloaded.</summary>
        public Task Clear()
        {
            _surface = IntPtr.Zero;
            return Task.CompletedTask;
        }
    }
}
