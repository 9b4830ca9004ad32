/// <summary>
/// Locks the whole bitmap for write-only 32bpp ARGB access when constructed and exposes the pixel
/// buffer's Scan0 pointer as its handle, valid until disposal. Disposing unlocks the bits, then,
/// unless skipFlip is set, mirrors the image top to bottom with Rotate180FlipX.
/// </summary>
internal sealed class BitmapLock
	: IHandleProvider, System.IDisposable
{
	private readonly bool skipFlip;

	private System.Drawing.Bitmap bitmap;

	private System.Drawing.Imaging.BitmapData bitmapData;

	public BitmapLock(System.Drawing.Bitmap bitmap, bool skipFlip)
	{
		this.bitmap = bitmap;
		this.skipFlip = skipFlip;
		bitmapData = this.bitmap.LockBits(new System.Drawing.Rectangle(0, 0, this.bitmap.Width, this.bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
	}

	System.IntPtr IHandleProvider.GetHandle()
	{
		return bitmapData.Scan0;
	}

	void System.IDisposable.Dispose()
	{
		bitmap.UnlockBits(bitmapData);

		if (!skipFlip)
		{
			bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
		}

		bitmapData = null;
		bitmap = null;
	}
}
