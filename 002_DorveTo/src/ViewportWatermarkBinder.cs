using System;
using System.Windows;
using DorveTo.Core.WPF.ViewModel;

/// <summary>
/// Sets watermark visibility on a viewport model that is created only on first use.
/// </summary>
sealed class ViewportWatermarkBinder : IFlagSetter3
{
    readonly Func<Viewport3DViewModel> viewport3DViewModelCreator;
    Viewport3DViewModel pvp;

    public ViewportWatermarkBinder( Func<Viewport3DViewModel> viewport3DViewModelCreator )
    {
        this.viewport3DViewModelCreator = viewport3DViewModelCreator;
    }

    /// <summary>
    /// The creator runs at most once; later calls reuse the stored model.
    /// </summary>
    Viewport3DViewModel Vp => this.pvp ?? ( this.pvp = this.viewport3DViewModelCreator() );

    void IFlagSetter3.SetFlag( bool isWatermarkVisible )
    {
        this.Vp.IsWatermarkVisible = isWatermarkVisible;
    }
}
